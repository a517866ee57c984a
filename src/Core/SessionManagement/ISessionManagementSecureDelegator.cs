using System;
using System.Collections.Generic;
using TrackIt.Core.ClientSession;
using TrackIt.Core.Credential;
using TrackIt.Framework.Component;

namespace TrackIt.Core.SessionManagement
{
    /// <summary>
    /// The delegator that passes the service's calls to its implementation.
    /// </summary>
    public interface ISessionManagementSecureDelegator : IDisposable
    {
        #region Service methods

        /// <summary>Opens a session for a login.</summary>
        IClientSession OpenSession(LoginInfo loginInformation);

        /// <summary>Tells whether a session is open.</summary>
        bool IsValidSession(ClientSessionIdentifier identifier);

        /// <summary>Throws when a session is not open.</summary>
        void ValidateSession(ClientSessionIdentifier identifier);

        /// <summary>Stores and returns a new last access time for a session.</summary>
        DateTime KeepSessionAlive(IClientSession clientSession);

        /// <summary>Closes a session.</summary>
        void CloseSession(IClientSession clientSession);

        /// <summary>Closes, for an administrator, the sessions of a login.</summary>
        void CloseSession(SecurityCredentials administratorCredentials, LoginInfo loginInformation);

        /// <summary>Closes, for an administrator, the sessions of a technician.</summary>
        void CloseSession(SecurityCredentials administratorCredentials, int technicianId);

        /// <summary>Closes the sessions of a login and opens a new one.</summary>
        IClientSession CloseExistingAndOpenNewSession(LoginInfo loginInformation);

        /// <summary>Closes, for an administrator, a set of sessions.</summary>
        void CloseSessions(SecurityCredentials credentials, IEnumerable<IClientSession> sessions);

        /// <summary>Closes, for an administrator, the sessions of several technicians.</summary>
        void CloseSessions(SecurityCredentials administratorCredentials, IEnumerable<int> technicianIds);

        /// <summary>Lists, for an administrator, every open session.</summary>
        ClientSessionCollection GetAllSessions(SecurityCredentials administratorCredentials);

        /// <summary>Gets the information kept about the session of some credentials.</summary>
        ClientSessionInfo GetClientSessionInfo(SecurityCredentials technicianCredentials);

        /// <summary>Tells whether a technician has an open session.</summary>
        bool IsTechnicianLoggedIn(int technicianId);

        #endregion

        #region Component methods

        /// <summary>Gets the information that describes the implementation instance.</summary>
        InstanceInformation GetInstanceInformation();

        /// <summary>Initializes the component.</summary>
        void OnInit(object initData);

        /// <summary>Initializes the implementation again.</summary>
        void OnReinit(object initData);

        /// <summary>Registers the implementation.</summary>
        void OnRegister();

        /// <summary>Disposes the delegator.</summary>
        void OnDispose();

        /// <summary>Releases the implementation.</summary>
        void OnRelease();

        #endregion
    }
}
