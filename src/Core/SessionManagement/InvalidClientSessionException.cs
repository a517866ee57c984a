using System;
using TrackIt.Framework.ErrorHandling;

namespace TrackIt.Core.SessionManagement
{
    /// <summary>
    /// Thrown when a session is not open.
    /// </summary>
    [Serializable]
    public class InvalidClientSessionException : SessionManagementException
    {
        /// <summary>Initializes a new instance.</summary>
        public InvalidClientSessionException()
            : base((ErrorCode) SessionManagementErrorCode.InvalidClientSession)
        {
        }
    }
}
