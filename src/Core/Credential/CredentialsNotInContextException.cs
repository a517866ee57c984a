using System;
using TrackIt.Framework.ErrorHandling;

namespace TrackIt.Core.Credential
{
    /// <summary>
    /// Thrown when the current thread holds no client credentials.
    /// </summary>
    [Serializable]
    public class CredentialsNotInContextException : BaseException
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="code">The error code.</param>
        public CredentialsNotInContextException(ErrorCode code)
            : base(code)
        {
        }
    }
}
