using TrackIt.Core.SessionManagement.ClientSessionManagementImpl;

namespace TrackIt.Core.SessionManagement
{
    /// <summary>
    /// Creates the session management service for a caller.
    /// </summary>
    public static class SessionManagementFactory
    {
        /// <summary>
        /// Gets a new local service, initialized with the component's own credentials.
        /// </summary>
        /// <returns>The service.</returns>
        public static SessionManagement GetInstance()
        {
            SessionManagementLocal instance = new SessionManagementLocal();
            instance.OnInit(new SessionManagementComponentCredentials());
            return instance;
        }
    }
}
