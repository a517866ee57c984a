using System;
using System.Collections.Generic;
using TrackIt.Core.ClientSession;
using TrackIt.Core.Credential;

namespace TrackIt.Core.SessionManagement
{
    /// <summary>
    /// Hooks that run around each call of the local service. The library's caller derives from this
    /// class, overrides the hooks it needs and sets the service's <c>Observer</c>.
    /// </summary>
    public abstract class AbstractSessionManagementObserver
    {
        /// <summary>Runs before OpenSession; does nothing unless overridden.</summary>
        public virtual void PreOpenSession(LoginInfo loginInformation)
        {
        }

        /// <summary>Runs after a successful call to OpenSession; does nothing unless overridden.</summary>
        public virtual void PostOpenSession(LoginInfo loginInformation)
        {
        }

        /// <summary>Runs before IsValidSession; does nothing unless overridden.</summary>
        public virtual void PreIsValidSession(ClientSessionIdentifier identifier)
        {
        }

        /// <summary>Runs after a successful call to IsValidSession; does nothing unless overridden.</summary>
        public virtual void PostIsValidSession(ClientSessionIdentifier identifier)
        {
        }

        /// <summary>Runs before ValidateSession; does nothing unless overridden.</summary>
        public virtual void PreValidateSession(ClientSessionIdentifier identifier)
        {
        }

        /// <summary>Runs after a successful call to ValidateSession; does nothing unless overridden.</summary>
        public virtual void PostValidateSession(ClientSessionIdentifier identifier)
        {
        }

        /// <summary>Runs before KeepSessionAlive; does nothing unless overridden.</summary>
        public virtual void PreKeepSessionAlive(IClientSession clientSession)
        {
        }

        /// <summary>Runs after a successful call to KeepSessionAlive; does nothing unless overridden.</summary>
        public virtual void PostKeepSessionAlive(IClientSession clientSession)
        {
        }

        /// <summary>Runs before CloseSession; does nothing unless overridden.</summary>
        public virtual void PreCloseSession(IClientSession clientSession)
        {
        }

        /// <summary>Runs after a successful call to CloseSession; does nothing unless overridden.</summary>
        public virtual void PostCloseSession(IClientSession clientSession)
        {
        }

        /// <summary>Runs before CloseSession; does nothing unless overridden.</summary>
        public virtual void PreCloseSession(SecurityCredentials administratorCredentials, LoginInfo loginInformation)
        {
        }

        /// <summary>Runs after a successful call to CloseSession; does nothing unless overridden.</summary>
        public virtual void PostCloseSession(SecurityCredentials administratorCredentials, LoginInfo loginInformation)
        {
        }

        /// <summary>Runs before CloseSession; does nothing unless overridden.</summary>
        public virtual void PreCloseSession(SecurityCredentials administratorCredentials, int technicianId)
        {
        }

        /// <summary>Runs after a successful call to CloseSession; does nothing unless overridden.</summary>
        public virtual void PostCloseSession(SecurityCredentials administratorCredentials, int technicianId)
        {
        }

        /// <summary>Runs before CloseExistingAndOpenNewSession; does nothing unless overridden.</summary>
        public virtual void PreCloseExistingAndOpenNewSession(LoginInfo loginInformation)
        {
        }

        /// <summary>Runs after a successful call to CloseExistingAndOpenNewSession; does nothing unless overridden.</summary>
        public virtual void PostCloseExistingAndOpenNewSession(LoginInfo loginInformation)
        {
        }

        /// <summary>Runs before CloseSessions; does nothing unless overridden.</summary>
        public virtual void PreCloseSessions(SecurityCredentials credentials, IEnumerable<IClientSession> sessions)
        {
        }

        /// <summary>Runs after a successful call to CloseSessions; does nothing unless overridden.</summary>
        public virtual void PostCloseSessions(SecurityCredentials credentials, IEnumerable<IClientSession> sessions)
        {
        }

        /// <summary>Runs before CloseSessions; does nothing unless overridden.</summary>
        public virtual void PreCloseSessions(SecurityCredentials administratorCredentials, IEnumerable<int> technicianIds)
        {
        }

        /// <summary>Runs after a successful call to CloseSessions; does nothing unless overridden.</summary>
        public virtual void PostCloseSessions(SecurityCredentials administratorCredentials, IEnumerable<int> technicianIds)
        {
        }

        /// <summary>Runs before GetAllSessions; does nothing unless overridden.</summary>
        public virtual void PreGetAllSessions(SecurityCredentials administratorCredentials)
        {
        }

        /// <summary>Runs after a successful call to GetAllSessions; does nothing unless overridden.</summary>
        public virtual void PostGetAllSessions(SecurityCredentials administratorCredentials)
        {
        }

        /// <summary>Runs before GetClientSessionInfo; does nothing unless overridden.</summary>
        public virtual void PreGetClientSessionInfo(SecurityCredentials technicianCredentials)
        {
        }

        /// <summary>Runs after a successful call to GetClientSessionInfo; does nothing unless overridden.</summary>
        public virtual void PostGetClientSessionInfo(SecurityCredentials technicianCredentials)
        {
        }

        /// <summary>Runs before IsTechnicianLoggedIn; does nothing unless overridden.</summary>
        public virtual void PreIsTechnicianLoggedIn(int technicianId)
        {
        }

        /// <summary>Runs after a successful call to IsTechnicianLoggedIn; does nothing unless overridden.</summary>
        public virtual void PostIsTechnicianLoggedIn(int technicianId)
        {
        }
    }
}
