/*
 * Opens, checks and closes client login sessions. It keeps each session as a UserSession row in
 * the database and as an in-memory ClientSession. OpenSession looks up the technician or user,
 * checks for an existing session row, enforces license limits, authenticates, saves a new row and
 * builds a ClientSession with a matching ClientSessionInfo. Both are cached by credential token in
 * two dictionaries guarded by SessionCreationLock. Closing, validating and keep-alive work on the
 * stored rows through short-lived database sessions. A separate per-thread credentials map,
 * guarded by ContextMapLock, holds the credentials in context, and component credentials are
 * created on first use and then cached.
 */
#region Using Directives

using System;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;

using TrackIt.Framework.Component;
using TrackIt.Framework.ErrorHandling;

using TrackIt.Core.Credential;
using TrackIt.Core.ClientSession;
using TrackIt.Core.Security;
using TrackIt.Core.DataAccess;
using TrackIt.Core.Localization;
using TrackIt.Core.BOM.Administration;
using TrackIt.Core.DAO.Administration;
using TrackIt.Core.Configuration;
using TrackIt.Core.Licensing;

using Log = TrackIt.Utility.Common.Logging.Log;
using ComponentEncryption = TrackIt.Utility.Encryption.ComponentEncryption;
using SystemUtility = TrackIt.Utility.Common.SystemUtility;

#endregion

namespace TrackIt.Core.SessionManagement.ClientSessionManagementImpl
{
    /// <summary>
    /// Represents the 'ClientSession' Management implementation.
    /// </summary>    
    [System.Diagnostics.DebuggerNonUserCode]
    internal sealed class ClientSessionManagementImpl : SessionManagement
    {		
        #region Data Members
        
        private const string _maximumInactiveIntervalName = "maximumInactiveInterval";
        private const string _administrationOperationName = "ADMINISTRATION";
        /// <summary>
        /// Starting value for _maximumInactiveInterval, which is copied into the
        /// MaximumInactiveInterval of every ClientSession built by InitializeNewClientSession.
        /// </summary>
        private const int _defaultMaximumInactiveInterval = 1000000;
        /// <summary>
        /// This key and the two below it are passed to License.GetLicenseItemQuantity to read the
        /// allowed counts for named technicians, concurrent technicians and web end users in
        /// ValidateLicensingCompliance.
        /// </summary>
        private const string NamedTechniciansLicenseKey = "NAMEDUSERS";
        private const string ConcurrentTechniciansLicenseKey = "CONCURRENTUSERS";
        private const string WebEndUsersLicenseKey = "WEBENDUSERS";

        #region Data Members

        /// <summary>
        /// Created on first use by GetSessionManagementComponentCredentials and reused afterwards.
        /// It opens the system database sessions and the licensing instance.
        /// </summary>
        private SessionManagementComponentCredentials _sessionManagementComponentCredentials;
        /// <summary>
        /// Set by OnInit so repeated calls do nothing. OnReinit clears it so that OnInit runs its
        /// body again.
        /// </summary>
        private bool _isInitialized;
        private InstanceCreationStrategyType _creationStrategyType;
        private AbstractSessionManagementObserver _observer;

        /// <summary>
        /// Nothing in this class assigns it after construction, so every ClientSession gets the
        /// default value.
        /// </summary>
        private int _maximumInactiveInterval = _defaultMaximumInactiveInterval;
        /// <summary>
        /// Filled by GetComponentCredentials on its first call and returned on later calls. These
        /// credentials open the plain (non-system) database sessions used by validation, lookup and
        /// delete.
        /// </summary>
        private SecurityCredentials _generatedComponentCredentials;

        // Used to control access to the session creation process.
        private static object SessionCreationLock = new object();

        // Used to create a mapping between the SecurityCredentials used in client code and the SessionInformation original server-side data.  It is not optimal to store the session information on the
        // client as it contains the technician lookup data.  So when a call is made after the initial login, this is a custom way of setting the context so we know what the session object is
        // corresponding to that client session.
        private Dictionary<string, ClientSessionInfo> _clientSessionInfosMap = new Dictionary<string, ClientSessionInfo>();
        /// <summary>
        /// Maps a credential token to the last ClientSession built for it. OpenSession returns an
        /// entry from here unchanged when an administrator's existing row has a matching
        /// CredentialKey, which skips license checks. Entries are only added or replaced in
        /// InitializeNewClientSession. No method of this class removes them, and closing a session
        /// deletes only the database row.
        /// </summary>
        private Dictionary<string, ClientSession> _clientSessionsMap = new Dictionary<string, ClientSession>();

        #endregion

        #region Strongly Refactored

        /// <summary>
        /// Operation that Security.Authorize checks with Execute permission before the
        /// administrator-only calls: closing by technician id, the two CloseSessions overloads and
        /// GetAllSessions.
        /// </summary>
        private SecurableOperation _administrationOp = new SecurableOperation("", _administrationOperationName, _administrationOperationName);

        /// <summary>
        /// Maintains a map of each thread in the ThreadPool to its corresponding ClientCredentials.
        /// </summary>
        private Dictionary<int, SecurityCredentials> ThreadingContextMap = new Dictionary<int, SecurityCredentials>();
        /// <summary>
        /// Guards ThreadingContextMap only. It is separate from SessionCreationLock, so per-thread
        /// credential calls never wait on session creation.
        /// </summary>
        private object ContextMapLock = new object();

        #endregion

        #endregion

        #region Public Methods
        
        #region Client Session Initialization

        /// <summary>
        /// Entry point for a login. It finds the technician or user behind the login and asks
        /// VerifyExistingUserSession whether a session already exists. It then either reuses that
        /// session or validates licensing, authenticates and creates a new row and ClientSession.
        /// Administrator logins look up neither a technician nor a user. An ObjectNotFoundException
        /// from any lookup becomes InvalidLoginInformation carrying the login name.
        /// </summary>
        public override IClientSession OpenSession(LoginInfo loginInformation)
        {
            using (DataAccess.DataAccess dataAccess = DataAccessFactory.GetInstance())
            {
                // dbSession is passed by ref to helpers that reassign it to the connected session
                // inside a using block. The finally below closes whatever instance the variable
                // holds at the end.
                DBSession dbSession = dataAccess.OpenSystemSession(GetSessionManagementComponentCredentials(), ConnectionType.Direct);

                try
                {
                    Technician technician = null;
                    User user = null;
                    IClientSession clientSession = null;

                    if (loginInformation.LoginType == LoginType.Technician)
                    {
                        // Reassigns dbSession through ref. For Active Directory logins the lookup
                        // uses DomainLoginName, otherwise LoginName.
                        technician = GetTechnicianFromLoginInformation(loginInformation, ref dbSession);
                    }
                    else if (loginInformation.LoginType == LoginType.User)
                    {
                        // Users are found by domain user for Active Directory logins and by login
                        // name otherwise. The connected session is disposed when this block ends.
                        using (dbSession = dbSession.Connect())
                        {
                            if (loginInformation.AuthenticationType == AuthenticationType.ActiveDirectory)
                                user = UserDAO.Instance().GetByDomainUser(dbSession, loginInformation.LoginName);
                            else user = UserDAO.Instance().GetByLogin(dbSession, loginInformation.LoginName);
                        }
                    }

                    // Returns a row only for Administrator logins that did not ask to close
                    // existing sessions. A technician or user with an open session and no close
                    // flag gets ClientSessionAlreadyOpenedException from this call. A close flag
                    // deletes the old rows and yields null, so the new-session branch runs.
                    UserSession userSessionBom = VerifyExistingUserSession(loginInformation, technician);
                   
                    // Already logged in .. and will not "close the existing session";  Instead, just return to the user information about who is logged in and where.
                    if (userSessionBom != null)
                    {    
                        using (Security.Security securityGuard = SecurityFactory.GetInstance())
                        {
                            // Login information is validated here because the cached-session
                            // branch below may return without ever calling Authenticate.
                            securityGuard.ValidateLoginInformation(loginInformation);
                        }

                        // This is the case where the billing user is flipping through the admin site, constantly connecting and disconnecting.. 
                        // We do not want to "reevaluate" or check the licensing limits. We already have a valid client session.
                        lock (SessionCreationLock)
                        {
                            // When a ClientSession was already built under this row's credential
                            // key, that same object is returned, so repeated admin connects share
                            // one session.
                            if (_clientSessionsMap.ContainsKey(userSessionBom.CredentialKey))
                            {
                                clientSession = _clientSessionsMap[userSessionBom.CredentialKey];
                            }
                            else
                            {
                                // Create a stub for the user credentials, since this cannot be retrieved.  Session Management will use the credential key to look up the record from the database.
                                loginInformation.CredentialsToken = userSessionBom.CredentialKey;
                                // Authenticates with the existing key placed in CredentialsToken.
                                // It then rebuilds the ClientSession from the existing row,
                                // reusing the row's Id, without saving a new row.
                                SecurityCredentials userCredentials = ObtainUserCredentials(loginInformation);
                                clientSession = InitializeNewClientSession(userCredentials, userSessionBom);
                            }
                        }
                    }                    
                    else
                    {
                        // Records the one licensing failure that is tolerated: an administrator
                        // logging in while named technician licenses are exceeded.
                        bool setSessionType = false;
                        try
                        {
                            ValidateLicensingCompliance(dbSession, loginInformation, technician, user);
                        }
                        catch (SessionManagementException sessionManagementException)
                        {
                            // Only ExceededNamedLicensesByAdmin is absorbed. Every other licensing
                            // error propagates before authentication, so no row is created.
                            if (sessionManagementException.ErrorCode == (TrackIt.Framework.ErrorHandling.ErrorCode)SessionManagementErrorCode.ExceededNamedLicensesByAdmin)
                                setSessionType = true;
                            else throw;
                        }

                        // Authentication runs only after licensing passes (or the admin exception
                        // was absorbed), so a login refused for licensing never reaches
                        // Authenticate.
                        SecurityCredentials userCredentials = ObtainUserCredentials(loginInformation);
                        clientSession = CreateClientSession(loginInformation, ref dbSession, technician, user, userCredentials);

                        // Overrides the Technician type set by InitializeNewClientSession. The
                        // ClientSessionInfo already cached for this token keeps the type it was
                        // copied with.
                        if (setSessionType && clientSession is ClientSession)
                            ((ClientSession)clientSession).SessionType = SessionType.ActivatedOffLine;
                    }

                    return clientSession;
                }
                catch (TrackIt.Core.DataAccess.ObjectNotFoundException)
                {
                    // Raised when the technician or user lookup finds no record, so callers see an
                    // invalid-login error rather than a data-access error.
                    throw new SessionManagementException((TrackIt.Framework.ErrorHandling.ErrorCode)SessionManagementErrorCode.InvalidLoginInformation,
                        new object[] { loginInformation.LoginName });
                }
                finally
                {
                    // Closes the last session instance held in dbSession, including one reassigned
                    // by a helper through ref.
                    if (dbSession != null)
                        dbSession.Close();
                }
            }
        }

        // Overload.
        private Technician GetTechnicianFromLoginInformation(LoginInfo loginInformation)
        {
            // Returns null for any login type other than Technician. It opens and closes its own
            // system session for the lookup. The CloseSession path uses it because that path has
            // no database session of its own.
            Technician technician = null;

            if (loginInformation.LoginType.Equals(LoginType.Technician))
            {
                using (DataAccess.DataAccess dataAccess = DataAccessFactory.GetInstance())
                {
                    DBSession dbSession = dataAccess.OpenSystemSession(GetSessionManagementComponentCredentials(), ConnectionType.Direct);

                    try
                    {
                        // A missing technician is reported as InvalidLoginInformation, the same as
                        // in OpenSession.
                        technician = GetTechnicianFromLoginInformation(loginInformation, ref dbSession);
                    }
                    catch (TrackIt.Core.DataAccess.ObjectNotFoundException)
                    {
                        throw new SessionManagementException((TrackIt.Framework.ErrorHandling.ErrorCode)SessionManagementErrorCode.InvalidLoginInformation,
                        new object[] { loginInformation.LoginName });
                    }
                    finally
                    {
                        // Closes the instance left in dbSession after the ref helper reassigned
                        // it.
                        if (dbSession != null)
                            dbSession.Close();
                    }
                }
            }

            return technician;
        }

        // Overload.
        private static Technician GetTechnicianFromLoginInformation(LoginInfo loginInformation, ref DBSession dbSession)
        {
            // The connected session is written back through ref so the caller's finally can close
            // it. Active Directory logins match on DomainLoginName, the rest on LoginName.
            Technician technician = null;

            using (dbSession = dbSession.Connect())
            {
                if (loginInformation.AuthenticationType == AuthenticationType.ActiveDirectory)
                    technician = TechnicianDAO.Instance().GetByDomainUser(dbSession, loginInformation.DomainLoginName);
                else
                    technician = TechnicianDAO.Instance().GetByLogin(dbSession, loginInformation.LoginName);
            }

            return technician;
        }

        /// <summary>
        /// Throws a SessionManagementException when this login would break the license. It returns
        /// normally when the login is allowed. Technicians are checked against concurrent or named
        /// counts, and self-service users against the web end user count. The licensing instance is
        /// opened with the system component credentials.
        /// </summary>
        private void ValidateLicensingCompliance(DBSession dbSession, LoginInfo loginInformation, Technician technician, User user)
        {
            // Administrator logins skip every check below, including License.Validate.
            if (loginInformation.LoginType == LoginType.Administrator)
                return;

            //======================================================================
            //
            //  TrackIt has three different types of licenses in scope

            //  - Named Technicians
            //  - Concurrent Technicians
            //  - Web Users

            //=======================================================================

            using (Licensing.Licensing licensing = LicensingFactory.GetInstance(GetSessionManagementComponentCredentials()))
            {
                License license = licensing.GetLicense();
                try
                {
                    // Throws LicensingException when the license as a whole is not valid. That is
                    // reported before any per-type count is read.
                    license.Validate();
                }
                catch (LicensingException)
                {
                    // An expired demo license is turned into DemoExpired only for self-service
                    // users. Technicians and every other licensing failure get the original
                    // LicensingException.
                    if (loginInformation.LoginType == LoginType.User)
                    {
                        if (license.IsLicenseExpired() && license.IsDemo)
                        {
                            throw new SessionManagementException((TrackIt.Framework.ErrorHandling.ErrorCode)SessionManagementErrorCode.DemoExpired);
                        }
                        else
                        {
                            throw;
                        }
                    }
                    else
                    {
                        throw;
                    }               
                }

                if (loginInformation.LoginType == LoginType.Technician)
                {
                    // dbSession is a by-value parameter here, so connecting replaces it only
                    // inside this method, and the connected session is disposed when the block
                    // ends.
                    using (dbSession = dbSession.Connect())
                    {
                        if (technician.LicenseType.Value == LicenseTypeValue.Concurrent)
                        {
                            // Concurrent licenses count open sessions, and this login adds one.
                            // For example, with 5 allowed and 5 active sessions, 5 + 1 = 6 > 5
                            // throws. With 4 active, 4 + 1 = 5 is allowed.
                            int maximumConcurrentTechniciansAllowed = license.GetLicenseItemQuantity(ConcurrentTechniciansLicenseKey);
                            int totalActiveTechnicianSessions = UserSessionDAO.Instance().GetTechniciansByLicenseTypeCount(dbSession, LicenseTypeValue.Concurrent);

                            if ((totalActiveTechnicianSessions + 1) > maximumConcurrentTechniciansAllowed)
                                throw new SessionManagementException((TrackIt.Framework.ErrorHandling.ErrorCode)SessionManagementErrorCode.ExceededConcurrentLicenses);
                        }
                        else if (technician.LicenseType.Value == LicenseTypeValue.Full)
                        {
                            // Named licenses count licensed full technicians rather than sessions,
                            // so no one is added. For example, with 10 allowed and 11 full
                            // technicians, 11 > 10 fails. With 10, the login passes.
                            int totalNamedTechniciansAllowed = license.GetLicenseItemQuantity(NamedTechniciansLicenseKey);
                            long totalLicensedTechnicians = TechnicianDAO.Instance().GetLicensedCount(dbSession, LicenseTypeValue.Full);

                            // Since this session does not already exist ...
                            if (totalLicensedTechnicians > totalNamedTechniciansAllowed)
                            {
                                using (Security.Security securityGuard = SecurityFactory.GetInstance())
                                {
                                    // Admin pass. We just don't want to invalidate the billing user for following the rules.
                                    if (securityGuard.IsAdministrator(loginInformation))
                                        throw new SessionManagementException((TrackIt.Framework.ErrorHandling.ErrorCode)SessionManagementErrorCode.ExceededNamedLicensesByAdmin);
                                }

                                throw new SessionManagementException((TrackIt.Framework.ErrorHandling.ErrorCode)SessionManagementErrorCode.ExceededNamedLicenses);
                            }
                        }
                        else
                        {
                            // A technician whose license type is neither Concurrent nor Full
                            // cannot log in.
                            throw new SessionManagementException((TrackIt.Framework.ErrorHandling.ErrorCode)SessionManagementErrorCode.NotLicensed);
                        }
                    }
                }
                else if (loginInformation.LoginType == LoginType.User)
                {
                    using (dbSession = dbSession.Connect())
                    {
                        // Licensed self-service users are limited by the WEBENDUSERS quantity. An
                        // unlicensed self-service user is allowed only when Change Management is
                        // licensed.
                        if (user.SelfService.IsLicensed)
                        {
                            int maximumWebUsersAllowed = license.GetLicenseItemQuantity(WebEndUsersLicenseKey);

                            // A quantity of 0 (or less) means web users are not licensed at all,
                            // and this is reported with its own code before any count is taken.
                            if (maximumWebUsersAllowed < 1)
                            {
                                throw new SessionManagementException((TrackIt.Framework.ErrorHandling.ErrorCode)SessionManagementErrorCode.NoWebUserLicenses);
                            }

                            int totalLicensedWebUsers = UserDAO.Instance().GetLicensedCount(dbSession);

                            // Counts licensed users without adding one. For example, with 50
                            // allowed, 50 licensed users pass and 51 fail.
                            if (totalLicensedWebUsers > maximumWebUsersAllowed)
                                throw new SessionManagementException((TrackIt.Framework.ErrorHandling.ErrorCode)SessionManagementErrorCode.ExceededWebUserLicenses);
                        }
                        else if (!license.IsItemLicensed(LicenseItemName.ChangeManagement))
                        {
                            throw new SessionManagementException((TrackIt.Framework.ErrorHandling.ErrorCode)SessionManagementErrorCode.InvalidSelfServiceCredentials,
                                                                 new object[] { loginInformation.LoginName });
                        }

                        return;
                    }
                }
            }
        } 

        // This is the case where: A tech is already logged in. And he is going to log back in from a different computer. 
        // So, either close the prior session, or report where the existing session is open.
        private UserSession VerifyExistingUserSession(LoginInfo loginInformation, Technician technician)
        {
            // Technicians are matched by principal name or technician Id, so a session opened
            // under another principal name for the same technician is still found. This path reads
            // technician.Id, so it needs the technician that OpenSession looked up. Users and
            // administrators are matched by principal name only.
            UserSessionCollection preexistingUserSessions = null;

            if (loginInformation.LoginType.Equals(LoginType.Technician))
            {
                //=========================================================
                //  The idea is that.. for technicians.. we want to be 
                //  extra careful to not bill the same user twice is they are already logged in.
                //=========================================================
                preexistingUserSessions = FindUserSessionByPrincipalNameOrTechnicianId(loginInformation.PrincipalName, technician.Id);
            }
            else
            {
                preexistingUserSessions = FindUserSessionByPrincipalName(loginInformation.PrincipalName);
            }

            if (preexistingUserSessions.Count > 0)
            {
                // With CloseExistingSession set, every matching row is deleted and null is
                // returned, so OpenSession goes on to the full license check and a new session.
                if (loginInformation.CloseExistingSession)
                {
                    foreach (UserSession userSessionBom in preexistingUserSessions)
                    {
                        DeleteUserSession(userSessionBom);
                        
                    }
                }
                else
                {
                    if (loginInformation.LoginType == LoginType.Administrator)
                    {
                        // Administrators are not blocked. The first existing row is handed back
                        // for OpenSession to reuse.
                        return preexistingUserSessions[0];
                    }
                    else
                    {
                        UserSession anExistingUserSession = preexistingUserSessions[0];
                        
                        // Other logins are refused. The exception carries the application and
                        // computer name from the first matching row so the caller can report where
                        // the session is open.
                        throw new ClientSessionAlreadyOpenedException()
                        {
                            ApplicationName = anExistingUserSession.ApplicationName,
                            ComputerName = anExistingUserSession.ComputerName
                        };
                    }
                }
            }
            
            return null;
        }
        
        private static SecurityCredentials ObtainUserCredentials(LoginInfo loginInformation)
        {
            // The returned credentials' Token is the key for the two session caches and is stored
            // as the row's CredentialKey.
            using (Security.Security securityGuard = SecurityFactory.GetInstance())
            {
                return securityGuard.Authenticate(loginInformation);
            }
        }

        private IClientSession CreateClientSession(LoginInfo loginInformation, ref DBSession dbSession, Technician technician, User user, SecurityCredentials userCredentials)
        {
            // Builds the row (times, principal, application, default culture, credential key)
            // before connecting. It is linked to its technician or user and saved below, and only
            // then turned into a ClientSession.
            UserSession userSessionBom = InitializeNewUserSession(userCredentials, loginInformation);

            using (dbSession = dbSession.Connect())
            {
                // Defaults to the system culture from the new row. Only the technician branch
                // passes it on.
                string cultureName = userSessionBom.DefaultSystemCulture;
                if (loginInformation.LoginType == LoginType.Technician)
                {                    
                    technician.UserSessions.Add(userSessionBom);
                    // Technicians take their culture from their own language configuration, looked
                    // up by login name.
                    cultureName = TrackIt.Core.Localization.Localization.ConfigurationManager.GetTechnicianLanguageConfiguration(loginInformation.LoginName).LanguagePreference.CultureName;
                    SetUserSessionCulture(userSessionBom, cultureName);
                }
                else if (loginInformation.LoginType == LoginType.User)
                {
                    user.UserSessions.Add(userSessionBom);
                    LanguageDetailCollection languages = TrackIt.Core.Localization.Localization.ConfigurationManager.SystemLanguageConfiguration.SupportedLanguages;
                    // Matches the user's LanguagePreference against each supported language's
                    // TranslatId. With no match, CurrentSystemCulture stays unset while
                    // DefaultSystemCulture is still filled.
                    LanguageDetail matchedLang = languages.FirstOrDefault(lang => lang.TranslatId == user.LanguagePreference);

                    if (matchedLang != null)
                        SetUserSessionCulture(userSessionBom, matchedLang.CultureName);
                }

                // Administrator rows are saved without a technician or user.
                // InitializeNewClientSession therefore classifies them as Administrator sessions.
                UserSessionDAO.Instance().Create(dbSession, userSessionBom);
                dbSession.SaveChanges();

                return InitializeNewClientSession(userCredentials, userSessionBom);
            }
        }

        private void SetUserSessionCulture(UserSession userSession, string cultureName)
        {
                // Stores the culture on the row. The CreateSpecificCulture result is discarded,
                // but the call throws for a name the platform does not recognise, which ends the
                // login before the row is saved.
                userSession.CurrentSystemCulture = cultureName;
                CultureInfo.CreateSpecificCulture(cultureName);
                // Assigned through the type name, so the default culture is changed for every
                // caller of Localization, not just this session.
                TrackIt.Core.Localization.Localization.DefaultCultureName = cultureName;
        }

        #endregion
        
        #region Session Administration

        public override bool IsValidSession(ClientSessionIdentifier identifier)
        {
            // Opened with the component credentials, not the system credentials. The session
            // counts as valid when at least one row has the identifier's Id.
            DBSession session = DBSession.OpenNew(GetComponentCredentials());

            try
            {
                using (session = session.Connect())
                {
                    int userSessionsCount = UserSessionDAO.Instance().GetCountById(session, identifier.Id);
                    return userSessionsCount > 0;
                }
            }
            finally
            {
                if (session != null)
                    session.Close();
            }
        }

        public override void ValidateSession(ClientSessionIdentifier identifier)
        {
            // Throwing variant of IsValidSession, for callers that prefer an exception over a
            // bool.
            if (!IsValidSession(identifier))
                throw new InvalidClientSessionException();
        }

        /// <summary>
        /// Refreshes a session's last-access time in the database and on the ClientSession object,
        /// and returns that time. The cast below means only ClientSession instances are accepted.
        /// </summary>
        public override DateTime KeepSessionAlive(IClientSession clientSession)
        {
            using (DataAccess.DataAccess dataAccess = DataAccessFactory.GetInstance())
            {
                DBSession dbSession = dataAccess.OpenSystemSession(GetSessionManagementComponentCredentials());

                try
                {
                    // Throws InvalidClientSessionException when no single row matches the
                    // identifier, before anything is updated.
                    UserSession userSessionBom = ValidateUserSession(clientSession.Identifier);

                    // The row was read through another database session, so it is attached to this
                    // one before its change is saved.
                    dbSession.Attach(userSessionBom);
                    DateTime lastAccessTime = DateTime.Now;
                    userSessionBom.LastAccessDateTime = lastAccessTime;
                    dbSession.SaveChanges();

                    ((ClientSession)clientSession).LastAccessTime = lastAccessTime;
                    return lastAccessTime;
                }
                finally
                {
                    if (dbSession != null)
                        dbSession.Close();
                }
            }
        }

        /// <summary>
        /// A null session is ignored. An identifier with no row throws
        /// InvalidClientSessionException from ValidateUserSession rather than returning quietly.
        /// </summary>
        public override void CloseSession(IClientSession clientSession)
        {
            if (clientSession != null)
            {
                UserSession userSessionBom = ValidateUserSession(clientSession.Identifier);

                if (userSessionBom != null)
                    DeleteUserSession(userSessionBom);
            }
        }

        /// <summary>
        /// Both a null credential and a non-administrator credential are refused with
        /// InvalidAdministratorCredentials before any session is touched.
        /// </summary>
        public override void CloseSession(SecurityCredentials administratorCredentials, LoginInfo technicianLoginInformation)
        {
            if (administratorCredentials == null)
                throw new SessionManagementException((TrackIt.Framework.ErrorHandling.ErrorCode)SessionManagementErrorCode.InvalidAdministratorCredentials);

            using (Security.Security securityGuard = SecurityFactory.GetInstance())
            {
                if (!securityGuard.IsAdministrator(administratorCredentials))
                    throw new SessionManagementException((TrackIt.Framework.ErrorHandling.ErrorCode)SessionManagementErrorCode.InvalidAdministratorCredentials);
            }

            // Deletes every session matching the given login, using the same search as
            // OpenSession.
            CloseSession(null, technicianLoginInformation);
        }

        private void CloseSession(UserSession userSession, LoginInfo loginInformation)
        {
            // A null row means searching by login. Technicians are looked up again through their
            // own database session so their Id can widen the search.
            if (userSession == null)
            {
                UserSessionCollection preexistingUserSessions = null;

                if (loginInformation.LoginType.Equals(LoginType.Technician))
                {
                    Technician technician = this.GetTechnicianFromLoginInformation(loginInformation);
                    preexistingUserSessions = FindUserSessionByPrincipalNameOrTechnicianId(loginInformation.PrincipalName, technician.Id);
                }
                else
                {
                    preexistingUserSessions = FindUserSessionByPrincipalName(loginInformation.PrincipalName);

                }

                foreach (UserSession userSessionBom in preexistingUserSessions)
                {
                    DeleteUserSession(userSessionBom);
                }
            }
            else
            {
                DeleteUserSession(userSession);
            }
        }
        
        public override void CloseSession(SecurityCredentials administratorCredentials, int technicianId)
        {
            // Ids of zero or less are refused before authorization is even checked.
            if (technicianId <= 0)
                throw new SessionManagementException((TrackIt.Framework.ErrorHandling.ErrorCode)SessionManagementErrorCode.InvalidTechnicianIdentifier);

            using (Security.Security securityGuard = SecurityFactory.GetInstance())
            {
                // Throws if unauthorized
                securityGuard.Authorize(administratorCredentials, _administrationOp, SecurableOperationPermission.Execute);
            }

            // The technician is loaded through the component credentials, and every row in its
            // UserSessions collection is then deleted.
            Technician technician = GetTechnicianByTechnicianId(technicianId);
            CloseAllTechnicianSessions(technician);
        }

        /// <summary>
        /// Called after both an administrative and technician have been authorized to close all SSC sessions.
        /// </summary>
        /// <param name="technician"></param>
        private void CloseAllTechnicianSessions(Technician technician)
        {
            // A null technician is reported as TechnicianNotFound with the text "null" as its
            // argument. Each row is deleted through its own database session, so the collection
            // being walked is not changed here.
            if (technician != null)
            {
                foreach (UserSession userSessionBom in technician.UserSessions)
                {
                    DeleteUserSession(userSessionBom);
                }
            }
            else
                throw new SessionManagementException((TrackIt.Framework.ErrorHandling.ErrorCode)SessionManagementErrorCode.TechnicianNotFound, new object[] { "null" });
        }

        /// <summary>
        /// Forced re-login. The login information is validated first, and all sessions for the
        /// login are deleted. OpenSession then runs the full path, including license checks,
        /// because no existing row is left.
        /// </summary>
        public override IClientSession CloseExistingAndOpenNewSession(LoginInfo loginInformation)
        {
            using (Security.Security securityGuard = SecurityFactory.GetInstance())
            {
                securityGuard.ValidateLoginInformation(loginInformation);
            }

            CloseSession(null, loginInformation);

            return OpenSession(loginInformation);
        }

        public override void CloseSessions(SecurityCredentials administratorCredentials, IEnumerable<int> technicianIds)
        {
            // A null list returns before authorization, so nothing is checked or closed.
            if (technicianIds == null)
                return;

            using (Security.Security securityGuard = SecurityFactory.GetInstance())
            {
                // Throws if unauthorized
                securityGuard.Authorize(administratorCredentials, _administrationOp, SecurableOperationPermission.Execute);
            }

            // Each technician is handled on its own. A failure is logged as a warning and the loop
            // goes on, so one bad Id does not stop the rest.
            foreach (int technicianId in technicianIds)
            {
                try
                {
                    Technician technician = GetTechnicianByTechnicianId(technicianId);
                    CloseAllTechnicianSessions(technician);
                }
                catch (Exception exception)
                {
                    Log.Warn(exception, "Failed to close session.  Technician ID: {0}", technicianId);
                }
            }
        } // CloseSessions

        public override void CloseSessions(SecurityCredentials administratorCredentials, IEnumerable<IClientSession> clientSessions)
        {
            // A null list returns before authorization, as in the Id overload.
            if (clientSessions == null)
                return;

            // Throws if invalid
            using (Security.Security securityGuard = SecurityFactory.GetInstance())
            {
                // Throws if unauthorized
                securityGuard.Authorize(administratorCredentials, _administrationOp, SecurableOperationPermission.Execute);
            }

            foreach (ClientSession clientSession in clientSessions)
            {
                try
                {
                    // Failures are logged with the session Id and skipped, so the remaining
                    // sessions are still closed.
                    CloseSession(clientSession);
                }
                catch (Exception exception)
                {
                    Log.Warn(exception, "Failed to close session.  Session ID: {0}", clientSession.Identifier.Id);
                }
            }
        } // CloseSessions

        #endregion

        #region Session information
        
        /// <summary>
        /// Returns a ClientSession for every stored row. The authorization failure is thrown as is,
        /// before the try. Any failure while reading or building is wrapped in
        /// SessionManagementException.
        /// </summary>
        public override ClientSessionCollection GetAllSessions(SecurityCredentials administratorCredentials)
        {
            // Throws if invalid
            using (Security.Security securityGuard = SecurityFactory.GetInstance())
            {
                // Throws if unauthorized
                securityGuard.Authorize(administratorCredentials, _administrationOp, SecurableOperationPermission.Execute);
            }
            

            try
            {
                System.Collections.IList userSessionBosData;
                using (DataAccess.DataAccess dataAccess = DataAccessFactory.GetInstance())
                {
                    DBSession session = dataAccess.OpenSession(GetComponentCredentials());
                    
                    try
                    {
                        // The second argument of CloseSession is true after a successful read and
                        // false when the read throws, before the error is rethrown.
                        userSessionBosData = dataAccess.RetrieveObjects(session, typeof(UserSession));
                        dataAccess.CloseSession(session, true);
                    }
                    catch
                    {
                        dataAccess.CloseSession(session, false);
                        throw;
                    }
                }

                var clientSessions = new List<IClientSession>();

                foreach (UserSession userSessionBom in userSessionBosData)
                {
                    // Built with null credentials, so these sessions carry no ClientCredentials
                    // and the token caches are not touched.
                    clientSessions.Add(InitializeNewClientSession(null, userSessionBom));
                }

                return new ClientSessionCollection(clientSessions);
            }
            catch (Exception exception)
            {
                throw new SessionManagementException(exception);
            }
        } // GetAllSessions

        /// <summary>
        /// Returns the ClientSessionInfo cached under the credentials' token. Only sessions built
        /// with credentials (from OpenSession or its reuse branch) are present, and a missing entry
        /// throws with the principal name.
        /// </summary>
        public override ClientSessionInfo GetClientSessionInfo(SecurityCredentials technicianCredentials)
        {
            if (technicianCredentials == null)
            {
                throw new SessionManagementException((TrackIt.Framework.ErrorHandling.ErrorCode)SessionManagementErrorCode.SessionInformationNotFound,
                                                    new object[] { "null" });
            }

            lock (SessionCreationLock)
            {
                if (!_clientSessionInfosMap.ContainsKey(technicianCredentials.Token))
                {
                    throw new SessionManagementException((TrackIt.Framework.ErrorHandling.ErrorCode)SessionManagementErrorCode.SessionInformationNotFound,
                                                        new object[] { technicianCredentials.PrincipalName });
                }

                return _clientSessionInfosMap[technicianCredentials.Token];
            }
        } // GetClientSessionInfo

        /// <summary>
        /// True only when the technician exists and has at least one session row.
        /// </summary>
        public override Boolean IsTechnicianLoggedIn(int technicianId)
        {
            Technician technician = GetTechnicianByTechnicianId(technicianId);
            if (technician != null && technician.UserSessions.Count > 0)
                return true;

            return false;
        } // IsTechnicianLoggedIn
        #endregion

        #region Service implementation

        /// <summary>
        /// Only sets the initialized flag. initData is not read, and later calls return at once
        /// until OnReinit clears the flag.
        /// </summary>
        public override void OnInit(object initData)
        {
            if (_isInitialized)
                return;
            
            _isInitialized = true;
        }

        public override void OnRegister()
        {
            
        }

        public override void OnDispose()
        {
            
        }

        public override void OnRelease()
        {
            
        }

        #endregion

        #endregion

        #region Private Methods

        #region Data Access

        /// <summary>
        /// Loads a technician through the component credentials. The value is returned from inside
        /// the using, and the finally still closes the session.
        /// </summary>
        private Technician GetTechnicianByTechnicianId(int technicianId)
        {
            DBSession session = DBSession.OpenNew(GetComponentCredentials());

            try
            {
                using (session = session.Connect())
                {
                    return TechnicianDAO.Instance().Retrieve(session, technicianId);
                }
            }
            finally
            {
                if (session != null)
                    session.Close();
            }
        }

        /// <summary>
        /// Opened with the system credentials, like the other lookups used during login.
        /// </summary>
        private UserSessionCollection FindUserSessionByPrincipalName(string principalName)
        {
            using (DataAccess.DataAccess dataAccess = DataAccessFactory.GetInstance())
            {
                DBSession dbSession = dataAccess.OpenSystemSession(GetSessionManagementComponentCredentials());

                try
                {
                    using (dbSession = dbSession.Connect())
                    {
                        return UserSessionDAO.Instance().FindByPrincipalName(dbSession, principalName);
                    }
                }
                finally
                {
                    if (dbSession != null)
                        dbSession.Close();
                }
            }
        }

        /// <summary>
        /// Returns rows matching either the principal name or the technician Id, so the same
        /// technician is found under any principal name.
        /// </summary>
        private UserSessionCollection FindUserSessionByPrincipalNameOrTechnicianId(string principalName, int technicianId)
        {
            using (DataAccess.DataAccess dataAccess = DataAccessFactory.GetInstance())
            {
                DBSession dbSession = dataAccess.OpenSystemSession(GetSessionManagementComponentCredentials());

                try
                {
                    using (dbSession = dbSession.Connect())
                    {
                        return UserSessionDAO.Instance().FindByPrincipalNameOrTechnicianId(dbSession, principalName, technicianId);
                    }
                }
                finally
                {
                    if (dbSession != null)
                        dbSession.Close();
                }
            }
        }

        /// <summary>
        /// Both no match and more than one match give null. ValidateUserSession turns that null
        /// into InvalidClientSessionException.
        /// </summary>
        private UserSession GetUserSessionByIdentifier(ClientSessionIdentifier identifier)
        {
            DBSession session = DBSession.OpenNew(GetComponentCredentials());

            try
            {
                using (session = session.Connect())
                {
                    return UserSessionDAO.Instance().Retrieve(session, identifier.Id);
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
                if (session != null)
                    session.Close();
            }
        } 

        /// <summary>
        /// Deletes one row through a plain session opened with the component credentials, then
        /// saves. The in-memory caches are not changed.
        /// </summary>
        private void DeleteUserSession(UserSession userSession)
        {
            using (DataAccess.DataAccess dataAccess = DataAccessFactory.GetInstance())
            {
                DBSession dbSession = dataAccess.OpenSession(GetComponentCredentials());

                try
                {
                    using (dbSession = dbSession.Connect())
                    {
                        UserSessionDAO.Instance().Delete(dbSession, userSession);
                        dbSession.SaveChanges();
                    }
                }
                finally
                {
                    if (dbSession != null)
                        dbSession.Close();
                }
            }
        }

        #endregion

        #endregion

        #region Protected Methods

        #region Session Operations

        private UserSession ValidateUserSession(ClientSessionIdentifier identifier)
        {
            // A null from the lookup (no row or duplicates) is the only case treated as invalid.
            UserSession userSessionBom = GetUserSessionByIdentifier(identifier);

            if (IsUserSessionValid(userSessionBom))
                return userSessionBom;

            throw new InvalidClientSessionException();
        }
        
        private bool IsUserSessionValid(UserSession session)
        {
            if (session != null)
                return true;
            else return false;
        }

        private UserSession InitializeNewUserSession(SecurityCredentials userCredentials, LoginInfo loginInformation)
        {
            // ComputerName is the machine running this code, and the ApplicationName comes from
            // the login. VerifyExistingUserSession later reports both to a second login.
            UserSession userSessionBom = new UserSession();

            userSessionBom.LogonTime = DateTime.Now;
            userSessionBom.LastAccessDateTime = userSessionBom.LogonTime;
            userSessionBom.ComputerName = Environment.MachineName;
            // The token links this row to the cached ClientSession and ClientSessionInfo. The
            // reuse branch of OpenSession depends on it.
            userSessionBom.CredentialKey = userCredentials.Token;
            userSessionBom.PrincipalName = loginInformation.PrincipalName;
            userSessionBom.ApplicationName = loginInformation.ApplicationName;
            userSessionBom.DefaultSystemCulture = TrackIt.Core.Localization.Localization.ConfigurationManager.SystemLanguageConfiguration.SystemLanguage.CultureName;
            return userSessionBom;
        }

        /// <summary>
        /// Builds a ClientSession and its ClientSessionInfo from a row. The lock is re-entered when
        /// called from OpenSession's locked block, which C# lock allows on the same thread.
        /// </summary>
        private ClientSession InitializeNewClientSession(SecurityCredentials credentials, UserSession userSessionBom)
        {
            ClientSession clientSession;
            ClientSessionInfo sessionInfo;

            // Create the ClientSession and add/update a record
            // of it in the client session cache.
            lock (SessionCreationLock)
            {
                clientSession = new ClientSession();
                clientSession.Identifier = new ClientSessionIdentifier(userSessionBom.Id);
                clientSession.Application = userSessionBom.ApplicationName;
                clientSession.ClientCredentials = credentials;
                clientSession.ClientLoginName = userSessionBom.PrincipalName;
                clientSession.PrincipalName = userSessionBom.PrincipalName;
                clientSession.CreationTime = DateTime.Now;
                clientSession.Hostname = userSessionBom.ComputerName;
                clientSession.LastAccessTime = clientSession.CreationTime;
                clientSession.MaximumInactiveInterval = _maximumInactiveInterval;

                clientSession.UserCultureName = userSessionBom.CurrentSystemCulture;
                clientSession.DefaultCultureName = userSessionBom.DefaultSystemCulture;

                // A technician takes precedence over a user. A row with neither is treated as an
                // Administrator session with identifier 0 and no email.
                if (userSessionBom.Technician != null)
                {
                    clientSession.SessionType = SessionType.Technician;
                    clientSession.ClientFullName = userSessionBom.Technician.Name;
                    clientSession.ClientPassword = userSessionBom.Technician.Password;
                    clientSession.ClientIdentifier = userSessionBom.Technician.Id;
                    // Unlike the user branch, the technician's Email is read without a null check.
                    clientSession.ClientEmailAddress = userSessionBom.Technician.Email.Address;
                }
                else if (userSessionBom.User != null)
                {
                    clientSession.SessionType = SessionType.User;
                    clientSession.ClientFullName = userSessionBom.User.FullName;
                    clientSession.ClientPassword = userSessionBom.User.SelfService.AuthorizationInfo.Internal.Password;
                    clientSession.ClientIdentifier = userSessionBom.User.Id;

                    // A user without an email record gets an empty address instead of null.
                    if (userSessionBom.User.Email != null)
                        clientSession.ClientEmailAddress = userSessionBom.User.Email.Address;
                    else clientSession.ClientEmailAddress = string.Empty;
                }
                else
                {
                    clientSession.ClientFullName = userSessionBom.PrincipalName;
                    clientSession.SessionType = SessionType.Administrator;
                    clientSession.ClientIdentifier = 0;
                    clientSession.ClientEmailAddress = string.Empty;
                }

                sessionInfo = new ClientSessionInfo();
                sessionInfo.Identifier = clientSession.Identifier;
                sessionInfo.PrincipalName = clientSession.PrincipalName;

                sessionInfo.ClientLoginName = clientSession.ClientLoginName;
                sessionInfo.ClientFullName = clientSession.ClientFullName;
                sessionInfo.ClientPassword = clientSession.ClientPassword;
                sessionInfo.ClientIdentifier = clientSession.ClientIdentifier;
                sessionInfo.ClientEmailAddress = clientSession.ClientEmailAddress;
                sessionInfo.SessionType = clientSession.SessionType;
                sessionInfo.LoginHostName = clientSession.Hostname;

                sessionInfo.UserCultureName = clientSession.UserCultureName;
                sessionInfo.DefaultCultureName = clientSession.DefaultCultureName;

                // With credentials, both caches are replaced for the token so a later login under
                // the same token sees the newest session. Null credentials, as from
                // GetAllSessions, leave the caches alone.
                if (credentials != null)
                {
                    if (_clientSessionsMap.ContainsKey(credentials.Token))
                        _clientSessionsMap[credentials.Token] = clientSession;
                    else _clientSessionsMap.Add(credentials.Token, clientSession);

                    if (_clientSessionInfosMap.ContainsKey(credentials.Token))
                        _clientSessionInfosMap[credentials.Token] = sessionInfo;
                    else _clientSessionInfosMap.Add(credentials.Token, sessionInfo);
                }
            }

            return clientSession;
        }



        /// <summary>
        /// Creates the system component credentials on the first call and returns the same instance
        /// afterwards.
        /// </summary>
        private SecurityCredentials GetSessionManagementComponentCredentials()
        {
            if (_sessionManagementComponentCredentials != null)
                return _sessionManagementComponentCredentials;

            _sessionManagementComponentCredentials = new SessionManagementComponentCredentials();

            return _sessionManagementComponentCredentials;
        }

        #endregion

        #endregion

        #region Properties

        public InstanceCreationStrategyType CreationStrategyType
        {
            // Read-only for callers outside the assembly. The setter is internal.
            get { return _creationStrategyType; }
            internal set { _creationStrategyType = value; }
        }

        /// <summary>
        /// Clears the initialized flag so the OnInit call below does its work again, and logs the
        /// restart.
        /// </summary>
        public override void OnReinit( object initData )
        {
            Log.InfoForce( ServiceLoggingCategory, "Reinitializing SessionManagement Service..." );
            _isInitialized = false;
            this.OnInit( initData );
        }

        public override AbstractSessionManagementObserver Observer
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get { return _observer; }
            [System.Diagnostics.DebuggerNonUserCode]
            set { _observer = value; }
        }

        public override string Host
        {
            // Host always reads "N/A", and assignments are discarded.
            [System.Diagnostics.DebuggerNonUserCode]
            get { return "N/A"; }
            [System.Diagnostics.DebuggerNonUserCode]
            set  { }
        } // Host

        /// <summary>
        /// Port always reads -1, and assignments are discarded.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        public override int Port
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get { return -1; }
            [System.Diagnostics.DebuggerNonUserCode]
            set { }
        } // Port
        #endregion

        #region Component Security

        #region Component Credentials

        [System.Diagnostics.DebuggerNonUserCode]
        internal SecurityCredentials GetComponentCredentials()
        {
            // Authenticates the "SessionManagement" component name on the first call and caches
            // the credentials for every later data-access call that uses them.
            if (_generatedComponentCredentials != null)
                return _generatedComponentCredentials;

            ComponentName componentName = CreateComponentName();

            using( Security.Security security = SecurityFactory.GetInstance() )
            {
                _generatedComponentCredentials = security.Authenticate( componentName);
            }

            return _generatedComponentCredentials;
        }

        #endregion

        #region Client Credentials In Context

        /// <summary>
        /// Gets the thread's context client credentials.
        /// </summary>
        /// <returns>Context client credentials</returns>
        [System.Diagnostics.DebuggerNonUserCode]
        internal SecurityCredentials GetClientCredentialsFromContext()
        {
            // Keyed by SystemUtility.CurrentThreadId. A thread with no stored entry gets
            // CredentialsNotInContextException instead of null.
            lock( ContextMapLock )
            {
                int currentThreadId = SystemUtility.CurrentThreadId;

                if( ThreadingContextMap.ContainsKey( currentThreadId ) )
                    return ThreadingContextMap[currentThreadId];
                else
                    throw new Credential.CredentialsNotInContextException( (ErrorCode)CredentialsErrorCode.NoCredentialsInContext );
            }
        } // GetClientCredentialsFromContext

        /// <summary>
        /// Sets the thread's context client credentials. These credentials will be returned when getting client credentials in context.
        /// </summary>
        /// <param name="credentials">Credentials to store in context</param>
        [System.Diagnostics.DebuggerNonUserCode]
        internal void SetClientCredentialsInContext( SecurityCredentials credentials )
        {
            // Replaces any entry for the current thread, so the last credentials set are the ones
            // returned.
            lock( ContextMapLock )
            {
                int currentThreadId = SystemUtility.CurrentThreadId;

                if( ThreadingContextMap.ContainsKey( currentThreadId ) )
                    ThreadingContextMap.Remove( currentThreadId );

                ThreadingContextMap[currentThreadId] = credentials;
            }
        } // SetClientCredentialsInContext

        /// <summary>
        /// Removes the thread's context client credentials.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        internal void RemoveClientCredentialsFromContext()
        {
            // Removing from a thread with no entry does nothing.
            lock( ContextMapLock )
            {
                int currentThreadId = SystemUtility.CurrentThreadId;

                if( ThreadingContextMap.ContainsKey( currentThreadId ) )
                    ThreadingContextMap.Remove( currentThreadId );
            }
        } // RemoveClientCredentialsFromContext

        #endregion

        /// <summary>
        /// Creates the name and password for the component.
        /// </summary>
        /// <returns>Component name</returns>
        [System.Diagnostics.DebuggerNonUserCode]
        ComponentName CreateComponentName()
        {
            // The password comes from ComponentEncryption applied to the component name, and
            // GetComponentCredentials authenticates with the pair.
            string componentName = "SessionManagement";
            string componentPassword = ComponentEncryption.CreateComponentPassword( componentName );
            return new ComponentName( componentName, componentPassword );
        } // CreateComponentName

        #endregion

        #region IServiceInstance Members

        public override InstanceInformation GetInstanceInformation()
        {
            // No instance information is offered, so callers receive null.
            return null;
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Releases nothing. The caches, per-thread credentials and cached component credentials
        /// stay as they are.
        /// </summary>
        public override void Dispose()
        {
        }

        #endregion
    }
}
