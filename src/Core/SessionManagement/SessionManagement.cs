using System;
using System.Collections.Generic;
using TrackIt.Core.ClientSession;
using TrackIt.Core.Configuration;
using TrackIt.Core.Credential;
using TrackIt.Framework.Component;

namespace TrackIt.Core.SessionManagement
{
    /// <summary>
    /// The session management service: opens, checks, keeps alive and closes client sessions.
    /// </summary>
    public abstract class SessionManagement : IDisposable
    {
        #region Static members

        /// <summary>
        /// The logging category of the service.
        /// </summary>
        public const string ServiceLoggingCategory = "SessionManagement";

        private static readonly ComponentConfigurationManager _configurationManager =
            new ComponentConfigurationManager("SessionManagement");

        /// <summary>
        /// Gets the settings of the SessionManagement component.
        /// </summary>
        public static ComponentConfigurationManager ConfigurationManager
        {
            get { return _configurationManager; }
        }

        #endregion

        #region Properties

        /// <summary>Gets or sets the observer whose hooks run around each call.</summary>
        public abstract AbstractSessionManagementObserver Observer { get; set; }

        /// <summary>Gets or sets the host of the service.</summary>
        public abstract string Host { get; set; }

        /// <summary>Gets or sets the port of the service.</summary>
        public abstract int Port { get; set; }

        #endregion

        #region Service methods

        /// <summary>Opens a session for a login.</summary>
        public abstract IClientSession OpenSession(LoginInfo loginInformation);

        /// <summary>Tells whether a session is open.</summary>
        public abstract bool IsValidSession(ClientSessionIdentifier identifier);

        /// <summary>Throws <see cref="InvalidClientSessionException"/> when a session is not open.</summary>
        public abstract void ValidateSession(ClientSessionIdentifier identifier);

        /// <summary>Stores and returns a new last access time for a session.</summary>
        public abstract DateTime KeepSessionAlive(IClientSession clientSession);

        /// <summary>Closes a session.</summary>
        public abstract void CloseSession(IClientSession clientSession);

        /// <summary>Closes, for an administrator, the sessions of a login.</summary>
        public abstract void CloseSession(SecurityCredentials administratorCredentials, LoginInfo loginInformation);

        /// <summary>Closes, for an administrator, the sessions of a technician.</summary>
        public abstract void CloseSession(SecurityCredentials administratorCredentials, int technicianId);

        /// <summary>Closes the sessions of a login and opens a new one.</summary>
        public abstract IClientSession CloseExistingAndOpenNewSession(LoginInfo loginInformation);

        /// <summary>Closes, for an administrator, a set of sessions.</summary>
        public abstract void CloseSessions(SecurityCredentials credentials, IEnumerable<IClientSession> sessions);

        /// <summary>Closes, for an administrator, the sessions of several technicians.</summary>
        public abstract void CloseSessions(SecurityCredentials administratorCredentials, IEnumerable<int> technicianIds);

        /// <summary>Lists, for an administrator, every open session.</summary>
        public abstract ClientSessionCollection GetAllSessions(SecurityCredentials administratorCredentials);

        /// <summary>Gets the information kept about the session of some credentials.</summary>
        public abstract ClientSessionInfo GetClientSessionInfo(SecurityCredentials technicianCredentials);

        /// <summary>Tells whether a technician has an open session.</summary>
        public abstract bool IsTechnicianLoggedIn(int technicianId);

        #endregion

        #region Component methods

        /// <summary>Initializes the component.</summary>
        public abstract void OnInit(object initData);

        /// <summary>Initializes the component again.</summary>
        public abstract void OnReinit(object initData);

        /// <summary>Registers the component.</summary>
        public abstract void OnRegister();

        /// <summary>Disposes the component.</summary>
        public abstract void OnDispose();

        /// <summary>Releases the component's handles on other components.</summary>
        public abstract void OnRelease();

        /// <summary>Gets the information that describes the instance.</summary>
        public abstract InstanceInformation GetInstanceInformation();

        /// <summary>Disposes the instance.</summary>
        public abstract void Dispose();

        #endregion
    }
}
