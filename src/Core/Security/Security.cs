using System;
using System.Collections.Concurrent;
using TrackIt.Core.BOM.Administration;
using TrackIt.Core.Credential;
using TrackIt.Core.DAO.Administration;
using TrackIt.Core.DataAccess;
using TrackIt.Utility.Common;
using TrackIt.Utility.Encryption;

namespace TrackIt.Core.Security
{
    /// <summary>
    /// Checks logins against the stored technicians and users, issues credentials and authorizes
    /// operations. The credentials it issues are remembered for the process.
    /// </summary>
    public class Security : IDisposable
    {
        private const string AdministrationOperationName = "ADMINISTRATION";

        /// <summary>
        /// Whether the credentials of each issued token belong to an administrator.
        /// </summary>
        private static readonly ConcurrentDictionary<string, bool> _issuedCredentials =
            new ConcurrentDictionary<string, bool>();

        #region Logins

        /// <summary>
        /// Checks a login: a Technician or Administrator login against the technicians, a User login
        /// against the users; Internal by login name and password, ActiveDirectory by domain account.
        /// An Administrator login also needs an administrator.
        /// </summary>
        /// <exception cref="SecurityException">InvalidLoginInformation, when the login does not pass.</exception>
        public void ValidateLoginInformation(LoginInfo loginInformation)
        {
            bool internalLogin = loginInformation.AuthenticationType == AuthenticationType.Internal;
            bool valid;
            if (loginInformation.LoginType == LoginType.User)
            {
                User user = Find(session => internalLogin
                                                ? UserDAO.Instance().GetByLogin(session, loginInformation.LoginName)
                                                : UserDAO.Instance().GetByDomainUser(session, loginInformation.DomainLoginName));
                valid = user != null &&
                        (!internalLogin || user.SelfService.AuthorizationInfo.Internal.Password == loginInformation.Password);
            }
            else
            {
                Technician technician = Find(session => GetTechnician(session, loginInformation));
                valid = technician != null &&
                        (!internalLogin || technician.Password == loginInformation.Password) &&
                        (loginInformation.LoginType != LoginType.Administrator || technician.IsAdministrator);
            }
            if (!valid)
            {
                throw new SecurityException(SecurityErrorCode.InvalidLoginInformation, loginInformation.PrincipalName);
            }
        }

        /// <summary>
        /// Checks a login and issues its credentials: under its CredentialsToken where set, else a new one.
        /// </summary>
        /// <exception cref="SecurityException">InvalidLoginInformation, when the login does not pass.</exception>
        public SecurityCredentials Authenticate(LoginInfo loginInformation)
        {
            ValidateLoginInformation(loginInformation);
            string token = loginInformation.CredentialsToken.IsNotEmptyOrNullString()
                               ? loginInformation.CredentialsToken
                               : Guid.NewGuid().ToString();
            return Issue(loginInformation.PrincipalName, token, IsAdministrator(loginInformation));
        }

        /// <summary>
        /// Checks a component's password and issues its credentials.
        /// </summary>
        /// <exception cref="SecurityException">InvalidLoginInformation, when the password is wrong.</exception>
        public SecurityCredentials Authenticate(ComponentName componentName)
        {
            if (componentName.Password != ComponentEncryption.CreateComponentPassword(componentName.Name))
            {
                throw new SecurityException(SecurityErrorCode.InvalidLoginInformation, componentName.Name);
            }
            return Issue(componentName.Name, Guid.NewGuid().ToString(), false);
        }

        /// <summary>
        /// Tells whether the technician of a login is an administrator.
        /// </summary>
        public bool IsAdministrator(LoginInfo loginInformation)
        {
            if (loginInformation.LoginType == LoginType.User)
            {
                return false;
            }
            Technician technician = Find(session => GetTechnician(session, loginInformation));
            return technician != null && technician.IsAdministrator;
        }

        /// <summary>
        /// Tells whether credentials were issued to an administrator.
        /// </summary>
        public bool IsAdministrator(SecurityCredentials credentials)
        {
            bool administrator;
            return credentials != null && credentials.Token != null &&
                   _issuedCredentials.TryGetValue(credentials.Token, out administrator) && administrator;
        }

        #endregion

        #region Authorization

        /// <summary>
        /// Authorizes an operation: the ADMINISTRATION operation is for administrators only.
        /// </summary>
        /// <exception cref="SecurityException">NotAuthorized, when the credentials may not perform it.</exception>
        public void Authorize(SecurityCredentials credentials, SecurableOperation operation,
                              SecurableOperationPermission permission)
        {
            if (operation.Name == AdministrationOperationName && !IsAdministrator(credentials))
            {
                throw new SecurityException(SecurityErrorCode.NotAuthorized,
                                            credentials == null ? "null" : credentials.PrincipalName, operation.Name);
            }
        }

        #endregion

        /// <summary>
        /// Does nothing: the issued credentials outlive the instance.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Reads the one stored object a look-up finds, in a database session of its own.
        /// </summary>
        /// <returns>The object, or null when the look-up finds none or more than one.</returns>
        private static T Find<T>(Func<DBSession, T> lookUp) where T : class
        {
            DBSession session = DBSession.OpenNew(null);
            try
            {
                using (session.Connect())
                {
                    return lookUp(session);
                }
            }
            catch (ObjectNotFoundException)
            {
                return null;
            }
            catch (MultipleObjectsFoundException)
            {
                return null;
            }
            finally
            {
                session.Close();
            }
        }

        private static Technician GetTechnician(DBSession session, LoginInfo loginInformation)
        {
            return loginInformation.AuthenticationType == AuthenticationType.ActiveDirectory
                       ? TechnicianDAO.Instance().GetByDomainUser(session, loginInformation.DomainLoginName)
                       : TechnicianDAO.Instance().GetByLogin(session, loginInformation.LoginName);
        }

        private static SecurityCredentials Issue(string principalName, string token, bool administrator)
        {
            _issuedCredentials[token] = administrator;
            return new SecurityCredentials { PrincipalName = principalName, Token = token };
        }
    }
}
