/*
 * Checks the rules behind opening, administering and observing sessions: which logins are refused
 * and with what exception and code, how sessions that are already stored are found or closed, and
 * which credentials count as an administrator's. Each test works on the database that SessionTest
 * empties and refills, and many tests end by counting the stored rows. That count shows whether a
 * refused call left anything behind. The licence class in use always throws from Validate, so
 * every technician and user login that gets past the earlier checks ends in LicensingException.
 */
using System;
using System.Collections.Generic;
using TrackIt.Core.ClientSession;
using TrackIt.Core.Credential;
using TrackIt.Core.Licensing;
using TrackIt.Core.Security;
using TrackIt.Core.SessionManagement;
using TrackIt.Core.SessionManagement.ClientSessionManagementImpl;
using TrackIt.Framework.ErrorHandling;
using Xunit;

namespace SessionManagement.Tests
{
    /// <summary>
    /// The rules, branches and error paths the jobs rest on.
    /// </summary>
    public class RuleTests : SessionTest
    {
        #region Opening a session

        [Fact]
        public void OpenSession_RefusesLoginsThatDoNotPass()
        {
            // A wrong administrator password is refused by the security layer with
            // SecurityErrorCode.InvalidLoginInformation.
            SecurityException wrongPassword = Assert.Throws<SecurityException>(
                () => Service.OpenSession(Login(LoginType.Administrator, "admin", "wrong")));
            Assert.Equal((ErrorCode) SecurityErrorCode.InvalidLoginInformation, wrongPassword.ErrorCode);

            // A technician who is no administrator cannot open an administrator's session.
            SecurityException notAdministrator = Assert.Throws<SecurityException>(
                () => Service.OpenSession(Login(LoginType.Administrator, "tom", "pw")));
            // A valid technician without the administrator flag gets the same code as a wrong
            // password, so the two failures cannot be told apart.
            Assert.Equal((ErrorCode) SecurityErrorCode.InvalidLoginInformation, notAdministrator.ErrorCode);

            // An unknown technician login is refused by the session layer instead, with its own
            // exception type and code. The message carries the login name.
            SessionManagementException unknown = Assert.Throws<SessionManagementException>(
                () => Service.OpenSession(Login(LoginType.Technician, "nobody", "pw")));
            Assert.Equal((ErrorCode) SessionManagementErrorCode.InvalidLoginInformation, unknown.ErrorCode);
            Assert.Contains("InvalidLoginInformation: nobody", unknown.Message);

            // None of the refused logins left a stored row.
            Assert.Equal(0L, Scalar("SELECT COUNT(*) FROM UserSessions"));
        }

        [Theory]
        [InlineData(LoginType.Technician, "tom")]
        [InlineData(LoginType.Technician, @"CORP\tom")]
        [InlineData(LoginType.User, "una")]
        public void OpenSession_TechniciansAndUsersMeetTheLicenceCheck(LoginType type, string login)
        {
            // Internal and domain technician logins and user logins all reach the licence check,
            // which throws before any row is stored.
            Assert.Throws<LicensingException>(() => Service.OpenSession(Login(type, login, "pw")));
            Assert.Equal(0L, Scalar("SELECT COUNT(*) FROM UserSessions"));
        }

        [Fact]
        public void OpenSession_ActiveDirectoryAdministrator_IsKnownByTheDomainAccount()
        {
            // The backslash makes Login use Active Directory authentication, so no password is
            // given. The administrator is found by the domain account alone.
            ClientSession session = (ClientSession) Service.OpenSession(Login(LoginType.Administrator, @"CORP\ada"));

            Assert.Equal(SessionType.Administrator, session.SessionType);
            Assert.Equal(@"CORP\ada", Scalar("SELECT PrincipalName FROM UserSessions WHERE Id = $p", session.Identifier.Id));
            // A domain account that matches no administrator is refused with SecurityException.
            Assert.Throws<SecurityException>(() => Service.OpenSession(Login(LoginType.Administrator, @"CORP\nobody")));
        }

        [Fact]
        public void OpenSession_SessionAlreadyOpen_TellsApplicationAndComputer()
        {
            // A technician's session is found by the technician's id, whatever principal opened it.
            AddSession(@"CORP\tom", TomId, null, "Desk", "PC7");
            // Stored sessions with their application and computer names, so the refusals can
            // report where each session is open.
            AddSession("una", null, UnaId, "Web", "PC8");

            // The already-opened refusal comes instead of LicensingException, so the open-session
            // check runs before the licence check.
            ClientSessionAlreadyOpenedException technician = Assert.Throws<ClientSessionAlreadyOpenedException>(
                () => Service.OpenSession(Login(LoginType.Technician, "tom", "pw")));
            Assert.Equal("Desk", technician.ApplicationName);
            Assert.Equal("PC7", technician.ComputerName);
            Assert.Contains("Desk", technician.Message);
            Assert.Contains("PC7", technician.Message);

            ClientSessionAlreadyOpenedException user = Assert.Throws<ClientSessionAlreadyOpenedException>(
                () => Service.OpenSession(Login(LoginType.User, "una", "pw")));
            Assert.Equal("Web", user.ApplicationName);
            Assert.Equal("PC8", user.ComputerName);
        }

        [Fact]
        public void OpenSession_CloseExistingSession_ClosesTheOpenOnesFirst()
        {
            // With CloseExistingSession set, the stored session is deleted even though the login
            // then fails the licence check. The closing happens first and is not undone.
            int technicianSession = AddSession("tom", TomId, null);
            Assert.Throws<LicensingException>(() => Service.OpenSession(Login(LoginType.Technician, "tom", "pw", true)));
            Assert.False(SessionStored(technicianSession));

            ClientSession first = OpenAdministrator();
            IClientSession second = Service.OpenSession(Login(LoginType.Administrator, "admin", "secret", true));
            Assert.NotEqual(first.Identifier.Id, second.Identifier.Id);
            Assert.False(SessionStored(first.Identifier.Id));
        }

        [Fact]
        public void OpenSession_AdministratorsSessionFromAnotherProcess_IsGivenWithItsCredentials()
        {
            // A row for the administrator's principal with neither a technician nor a user id, as
            // another process would store it.
            int stored = AddSession("admin", null, null);
            string key = (string) Scalar("SELECT CredentialKey FROM UserSessions");

            ClientSession session = OpenAdministrator();

            // The administrator's login adopts that stored row: its id becomes the identifier and
            // its CredentialKey becomes the token.
            Assert.Equal(stored, session.Identifier.Id);
            Assert.Equal(key, session.ClientCredentials.Token);
            // The adopted token passes the administrator check.
            Assert.NotEmpty(Service.GetAllSessions(session.ClientCredentials));
        }

        #endregion

        #region Administration

        [Fact]
        public void AdministrationCalls_RefuseCredentialsThatAreNotAnAdministrators()
        {
            OpenAdministrator();
            // A null value, the right principal with a token that matches no session, and the
            // component's own name used as both principal and token are all refused.
            SecurityCredentials[] notAdministrators =
            {
                null,
                new SecurityCredentials { PrincipalName = "admin", Token = "made up" },
                new SecurityCredentials { PrincipalName = "SessionManagement", Token = "SessionManagement" }
            };
            foreach (SecurityCredentials credentials in notAdministrators)
            {
                AssertCode(SecurityErrorCode.NotAuthorized, Assert.Throws<SecurityException>(() => Service.GetAllSessions(credentials)));
                AssertCode(SecurityErrorCode.NotAuthorized, Assert.Throws<SecurityException>(() => Service.CloseSession(credentials, TomId)));
                AssertCode(SecurityErrorCode.NotAuthorized,
                           Assert.Throws<SecurityException>(() => Service.CloseSessions(credentials, new[] { TomId })));
                AssertCode(SecurityErrorCode.NotAuthorized,
                           Assert.Throws<SecurityException>(() => Service.CloseSessions(credentials, new List<IClientSession>())));
                // Closing by login refuses the same credentials through the session layer, with
                // InvalidAdministratorCredentials instead of NotAuthorized.
                AssertCode(SessionManagementErrorCode.InvalidAdministratorCredentials, Assert.Throws<SessionManagementException>(
                               () => Service.CloseSession(credentials, Login(LoginType.Technician, "tom"))));
            }
        }

        [Fact]
        public void CloseByTechnicianId_RefusesInvalidAndUnknownIds()
        {
            SecurityCredentials administrator = OpenAdministrator().ClientCredentials;

            // An id of 0 is refused as invalid before any lookup, while an id with no technician
            // is refused as not found. CloseSessions with an array, by contrast, skips unknown
            // ids.
            AssertCode(SessionManagementErrorCode.InvalidTechnicianIdentifier,
                       Assert.Throws<SessionManagementException>(() => Service.CloseSession(administrator, 0)));
            AssertCode(SessionManagementErrorCode.TechnicianNotFound,
                       Assert.Throws<SessionManagementException>(() => Service.CloseSession(administrator, 99999)));
        }

        [Fact]
        public void GetClientSessionInfo_RefusesCredentialsWithoutASession()
        {
            // Both null credentials and a token with no session end in SessionInformationNotFound.
            AssertCode(SessionManagementErrorCode.SessionInformationNotFound,
                       Assert.Throws<SessionManagementException>(() => Service.GetClientSessionInfo(null)));
            AssertCode(SessionManagementErrorCode.SessionInformationNotFound, Assert.Throws<SessionManagementException>(
                           () => Service.GetClientSessionInfo(new SecurityCredentials { Token = "made up" })));
        }

        #endregion

        #region Observer

        [Fact]
        public void Observer_HooksRunAroundEachCall_AndNoPostAfterAFailure()
        {
            RecordingObserver observer = new RecordingObserver();
            Service.Observer = observer;

            Service.IsTechnicianLoggedIn(TomId);
            Assert.Throws<SecurityException>(() => Service.OpenSession(Login(LoginType.Administrator, "admin", "wrong")));

            // The failed OpenSession ran its Pre hook but no Post hook, so Post runs only after a
            // call succeeds.
            Assert.Equal(new[] { "PreIsTechnicianLoggedIn", "PostIsTechnicianLoggedIn", "PreOpenSession" }, observer.Calls);
        }

        private sealed class RecordingObserver : AbstractSessionManagementObserver
        {
            public readonly List<string> Calls = new List<string>();

            public override void PreIsTechnicianLoggedIn(int technicianId)
            {
                Calls.Add("PreIsTechnicianLoggedIn");
            }

            public override void PostIsTechnicianLoggedIn(int technicianId)
            {
                Calls.Add("PostIsTechnicianLoggedIn");
            }

            public override void PreOpenSession(LoginInfo loginInformation)
            {
                Calls.Add("PreOpenSession");
            }

            public override void PostOpenSession(LoginInfo loginInformation)
            {
                Calls.Add("PostOpenSession");
            }
        }

        #endregion

        /// <summary>
        /// Convert.ToInt32 reads the number behind either enum type, so codes from
        /// SecurityErrorCode and SessionManagementErrorCode can both be compared as ErrorCode.
        /// </summary>
        private static void AssertCode(Enum expected, BaseException exception)
        {
            Assert.Equal((ErrorCode) Convert.ToInt32(expected), exception.ErrorCode);
        }
    }
}
