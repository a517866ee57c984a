using System;
using TrackIt.Framework.ErrorHandling;

namespace TrackIt.Core.Security
{
    /// <summary>
    /// A refusal of the security service.
    /// </summary>
    [Serializable]
    public class SecurityException : BaseException
    {
        /// <summary>Initializes a new instance with a security error code and its arguments.</summary>
        public SecurityException(SecurityErrorCode code, params object[] arguments)
            : base((ErrorCode) code, arguments)
        {
        }
    }
}
