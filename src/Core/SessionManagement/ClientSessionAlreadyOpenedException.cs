using System;
using TrackIt.Framework.ErrorHandling;

namespace TrackIt.Core.SessionManagement
{
    /// <summary>
    /// Thrown when a session is already open for a login: it tells from which application and computer.
    /// </summary>
    [Serializable]
    public class ClientSessionAlreadyOpenedException : SessionManagementException
    {
        /// <summary>Initializes a new instance.</summary>
        public ClientSessionAlreadyOpenedException()
            : base((ErrorCode) SessionManagementErrorCode.ClientSessionAlreadyOpened)
        {
        }

        /// <summary>Gets or sets the application the open session was opened from.</summary>
        public string ApplicationName { get; set; }

        /// <summary>Gets or sets the computer the open session was opened on.</summary>
        public string ComputerName { get; set; }

        /// <summary>Gets the message, naming the application and the computer.</summary>
        public override string Message
        {
            get { return base.Message + ": " + ApplicationName + ", " + ComputerName; }
        }
    }
}
