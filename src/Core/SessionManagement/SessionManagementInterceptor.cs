using System;
using System.Collections.Generic;
using TrackIt.Core.ClientSession;
using TrackIt.Core.Credential;

namespace TrackIt.Core.SessionManagement
{
    /// <summary>
    /// Stands between the local service and its secure delegator, and passes every call on. A class
    /// configured as the component's <c>InterceptorClass</c> derives from it to add its own work.
    /// </summary>
    public class SessionManagementInterceptor
    {
        #region Properties

        /// <summary>Gets or sets the delegator the calls are passed to.</summary>
        public ISessionManagementSecureDelegator SecureDelegator { get; set; }

        /// <summary>Gets the credentials the interceptor was initialized with.</summary>
        protected object Credentials { get; private set; }

        #endregion

        #region Component methods

        /// <summary>Keeps the credentials the service was initialized with.</summary>
        public virtual void OnInit(object credentials)
        {
            Credentials = credentials;
        }

        /// <summary>Registers the delegator.</summary>
        public virtual void OnRegister()
        {
            SecureDelegator.OnRegister();
        }

        /// <summary>Releases the delegator.</summary>
        public virtual void OnRelease()
        {
            SecureDelegator.OnRelease();
        }

        /// <summary>Disposes the delegator.</summary>
        public virtual void OnDispose()
        {
            SecureDelegator.Dispose();
        }

        #endregion

        #region Service methods

        /// <summary>Opens a session for a login.</summary>
        public virtual IClientSession OpenSession(LoginInfo loginInformation)
        {
            return SecureDelegator.OpenSession(loginInformation);
        }

        /// <summary>Tells whether a session is open.</summary>
        public virtual bool IsValidSession(ClientSessionIdentifier identifier)
        {
            return SecureDelegator.IsValidSession(identifier);
        }

        /// <summary>Throws when a session is not open.</summary>
        public virtual void ValidateSession(ClientSessionIdentifier identifier)
        {
            SecureDelegator.ValidateSession(identifier);
        }

        /// <summary>Stores and returns a new last access time for a session.</summary>
        public virtual DateTime KeepSessionAlive(IClientSession clientSession)
        {
            return SecureDelegator.KeepSessionAlive(clientSession);
        }

        /// <summary>Closes a session.</summary>
        public virtual void CloseSession(IClientSession clientSession)
        {
            SecureDelegator.CloseSession(clientSession);
        }

        /// <summary>Closes, for an administrator, the sessions of a login.</summary>
        public virtual void CloseSession(SecurityCredentials administratorCredentials, LoginInfo loginInformation)
        {
            SecureDelegator.CloseSession(administratorCredentials, loginInformation);
        }

        /// <summary>Closes, for an administrator, the sessions of a technician.</summary>
        public virtual void CloseSession(SecurityCredentials administratorCredentials, int technicianId)
        {
            SecureDelegator.CloseSession(administratorCredentials, technicianId);
        }

        /// <summary>Closes the sessions of a login and opens a new one.</summary>
        public virtual IClientSession CloseExistingAndOpenNewSession(LoginInfo loginInformation)
        {
            return SecureDelegator.CloseExistingAndOpenNewSession(loginInformation);
        }

        /// <summary>Closes, for an administrator, a set of sessions.</summary>
        public virtual void CloseSessions(SecurityCredentials credentials, IEnumerable<IClientSession> sessions)
        {
            SecureDelegator.CloseSessions(credentials, sessions);
        }

        /// <summary>Closes, for an administrator, the sessions of several technicians.</summary>
        public virtual void CloseSessions(SecurityCredentials administratorCredentials, IEnumerable<int> technicianIds)
        {
            SecureDelegator.CloseSessions(administratorCredentials, technicianIds);
        }

        /// <summary>Lists, for an administrator, every open session.</summary>
        public virtual ClientSessionCollection GetAllSessions(SecurityCredentials administratorCredentials)
        {
            return SecureDelegator.GetAllSessions(administratorCredentials);
        }

        /// <summary>Gets the information kept about the session of some credentials.</summary>
        public virtual ClientSessionInfo GetClientSessionInfo(SecurityCredentials technicianCredentials)
        {
            return SecureDelegator.GetClientSessionInfo(technicianCredentials);
        }

        /// <summary>Tells whether a technician has an open session.</summary>
        public virtual bool IsTechnicianLoggedIn(int technicianId)
        {
            return SecureDelegator.IsTechnicianLoggedIn(technicianId);
        }

        #endregion
    }
}
