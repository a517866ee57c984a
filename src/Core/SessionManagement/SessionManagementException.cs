using System;
using TrackIt.Framework.ErrorHandling;

namespace TrackIt.Core.SessionManagement
{
    /// <summary>
    /// An error of the session management component.
    /// </summary>
    [Serializable]
    public class SessionManagementException : BaseException
    {
        /// <summary>Initializes a new instance with an error code and its arguments.</summary>
        public SessionManagementException(ErrorCode code, params object[] arguments)
            : base(code, arguments)
        {
        }

        /// <summary>Initializes a new instance that wraps an unexpected exception.</summary>
        public SessionManagementException(Exception inner)
            : base(inner)
        {
        }

        /// <summary>Initializes a new instance with its cause, an error code and its arguments.</summary>
        public SessionManagementException(Exception inner, ErrorCode code, params object[] arguments)
            : base(inner, code, arguments)
        {
        }
    }
}
