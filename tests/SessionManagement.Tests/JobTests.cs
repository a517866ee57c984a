/*
 * Exercises each operation the session service offers against the SQLite rows that SessionTest
 * lays down before every test. Most tests open the administrator's session through
 * OpenAdministrator, store the technician's or user's sessions straight into the database with
 * AddSession, and then check both the returned objects and the stored rows through Scalar and
 * SessionStored. The service and the tests share one database file, so rows the tests delete or
 * update change what the service reports next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using TrackIt.Core.ClientSession;
using TrackIt.Core.Credential;
using TrackIt.Core.SessionManagement;
using TrackIt.Core.SessionManagement.ClientSessionManagementImpl;
using Xunit;

namespace SessionManagement.Tests
{
    /// <summary>
    /// One test for each job the component offers a caller.
    /// </summary>
    public class JobTests : SessionTest
    {
        [Fact]
        public void OpenSession_Administrator_OpensStoredSessionAndGivesItAgain()
        {
            ClientSession session = OpenAdministrator();

            Assert.Equal(SessionType.Administrator, session.SessionType);
            Assert.Equal("admin", session.PrincipalName);
            Assert.True(SessionStored(session.Identifier.Id));
            // A second administrator login with the same name and password gives back the very
            // same session object instead of opening another one.
            Assert.Same(session, Service.OpenSession(Login(LoginType.Administrator, "admin", "secret")));
        }

        [Fact]
        public void CheckSession_IsValidAndValidate_FollowTheStoredRow()
        {
            ClientSession session = OpenAdministrator();
            Assert.True(Service.IsValidSession(session.Identifier));
            Assert.True(session.IsValid());
            Service.ValidateSession(session.Identifier);
            session.Validate();

            // The row is removed behind the service's back. Every check below then fails, which
            // shows validity is read from the database on each call.
            Execute("DELETE FROM UserSessions WHERE Id = $p", session.Identifier.Id);

            Assert.False(Service.IsValidSession(session.Identifier));
            Assert.False(session.IsValid());
            Assert.Throws<InvalidClientSessionException>(() => Service.ValidateSession(session.Identifier));
            Assert.Throws<InvalidClientSessionException>(() => session.Validate());
        }

        [Fact]
        public void KeepAlive_StoresAndReturnsTheNewLastAccessTime()
        {
            ClientSession session = OpenAdministrator();
            // No parameters are passed, so this updates every row; only the one session exists.
            // The stored time is set back so the new time is told apart from it.
            Execute("UPDATE UserSessions SET LastAccessDateTime = '2026-01-01 00:00:00'");

            DateTime returned = Service.KeepSessionAlive(session);
            Assert.Equal(returned, session.LastAccessTime);
            // The stored text has to parse back to exactly the returned time, so the value
            // round-trips through the column.
            Assert.Equal(returned, DateTime.Parse((string) Scalar("SELECT LastAccessDateTime FROM UserSessions")));

            session.KeepAlive();
            // Uses >= because the clock may not move between the two keep-alive calls.
            Assert.True(session.LastAccessTime >= returned);
            Assert.Equal(session.LastAccessTime, DateTime.Parse((string) Scalar("SELECT LastAccessDateTime FROM UserSessions")));
        }

        [Fact]
        public void CloseSession_AndClientSessionClose_RemoveTheRow()
        {
            ClientSession session = OpenAdministrator();
            // Closing through the service and closing through the session object must both delete
            // the stored row.
            Service.CloseSession(session);
            Assert.False(SessionStored(session.Identifier.Id));

            session = OpenAdministrator();
            session.Close();
            Assert.False(SessionStored(session.Identifier.Id));
            // Once the row is gone, the closed session also reports itself invalid.
            Assert.False(session.IsValid());
        }

        [Fact]
        public void CloseExistingAndOpenNewSession_ReplacesTheOpenSession()
        {
            ClientSession first = OpenAdministrator();

            // Closing and reopening in one call leaves the first row deleted and a new row stored.
            IClientSession second = Service.CloseExistingAndOpenNewSession(Login(LoginType.Administrator, "admin", "secret"));

            Assert.False(SessionStored(first.Identifier.Id));
            Assert.True(SessionStored(second.Identifier.Id));
        }

        [Fact]
        public void AdministratorClosesByLogin_RemovesThatLoginsSessions()
        {
            SecurityCredentials administrator = OpenAdministrator().ClientCredentials;
            int tom = AddSession("tom", TomId, null);
            int una = AddSession("una", null, UnaId);

            // Closing by login needs only the login name, with no password. Only that login's
            // sessions go, so the user's session stays.
            Service.CloseSession(administrator, Login(LoginType.Technician, "tom"));

            Assert.False(SessionStored(tom));
            Assert.True(SessionStored(una));
        }

        [Fact]
        public void AdministratorClosesByTechnicianId_RemovesThatTechniciansSessions()
        {
            SecurityCredentials administrator = OpenAdministrator().ClientCredentials;
            int eveId = AddTechnician("Eve Tech", "eve", null, "pw", false);
            // Two sessions of the same technician on different computers, to show that closing by
            // id removes all of them.
            int[] tom = { AddSession("tom", TomId, null), AddSession("tom", TomId, null, computer: "PC2") };
            int eve = AddSession("eve", eveId, null);

            Service.CloseSession(administrator, TomId);
            Assert.False(SessionStored(tom[0]) || SessionStored(tom[1]));
            Assert.True(SessionStored(eve));

            // An unknown technician among the ids is skipped, not fatal.
            Service.CloseSessions(administrator, new[] { 99999, eveId });
            // The unknown id did not stop the call, so the second id in the array was still
            // closed.
            Assert.False(SessionStored(eve));
        }

        [Fact]
        public void AdministratorClosesSessions_RemovesEachOne()
        {
            ClientSession administrator = OpenAdministrator();
            AddSession("tom", TomId, null);
            AddSession("una", null, UnaId);
            // Lists every session except the administrator's own, so the administrator closes only
            // the others.
            List<IClientSession> others = Service.GetAllSessions(administrator.ClientCredentials)
                .Where(s => s.Identifier.Id != administrator.Identifier.Id).ToList();

            Service.CloseSessions(administrator.ClientCredentials, others);

            Assert.Equal(1L, Scalar("SELECT COUNT(*) FROM UserSessions"));
            Assert.True(administrator.IsValid());
        }

        [Fact]
        public void GetAllSessions_ListsEveryKindOfSession()
        {
            ClientSession administrator = OpenAdministrator();
            int tom = AddSession("tom", TomId, null);
            int una = AddSession("una", null, UnaId);

            // ToDictionary throws on a repeated id, so building it also checks that each listed
            // session is distinct.
            Dictionary<int, ClientSession> all = Service.GetAllSessions(administrator.ClientCredentials)
                .Cast<ClientSession>().ToDictionary(s => s.Identifier.Id);

            Assert.Equal(3, all.Count);
            Assert.Equal(SessionType.Administrator, all[administrator.Identifier.Id].SessionType);
            Assert.Equal(SessionType.Technician, all[tom].SessionType);
            Assert.Equal("Tom Tech", all[tom].ClientFullName);
            Assert.Equal(SessionType.User, all[una].SessionType);
            Assert.Equal("Una User", all[una].ClientFullName);
        }

        [Fact]
        public void GetClientSessionInfo_DescribesTheSessionOfTheCredentials()
        {
            ClientSession session = OpenAdministrator();

            // Under the Singleton strategy every instance shares what the implementation keeps.
            using (TrackIt.Core.SessionManagement.SessionManagement other = SessionManagementFactory.GetInstance())
            {
                // The second instance finds the information the first one stored when the session
                // opened.
                ClientSessionInfo info = other.GetClientSessionInfo(session.ClientCredentials);
                Assert.Equal(session.Identifier.Id, info.Identifier.Id);
                Assert.Equal("admin", info.PrincipalName);
                Assert.Equal(SessionType.Administrator, info.SessionType);
                // The administrator's session reports en-US as its default culture name.
                Assert.Equal("en-US", info.DefaultCultureName);
            }
        }

        [Fact]
        public void IsTechnicianLoggedIn_TellsWhetherTheTechnicianHasASession()
        {
            // The constructor empties the sessions table, so the technician starts with no
            // session.
            Assert.False(Service.IsTechnicianLoggedIn(TomId));
            AddSession("tom", TomId, null);
            Assert.True(Service.IsTechnicianLoggedIn(TomId));
        }

        [Fact]
        public void Attributes_AreSetReplacedListedAndRemoved()
        {
            ClientSession session = OpenAdministrator();
            session.SetAttribute("colour", "red");
            // Setting an existing name replaces its value instead of adding a second entry.
            session.SetAttribute("colour", "blue");
            session.SetAttribute("size", 3);

            Assert.Equal("blue", session.GetAttribute("colour"));
            // The names are sorted because the order GetAttributesNames returns them in is not
            // what this checks.
            Assert.Equal(new[] { "colour", "size" }, session.GetAttributesNames().OrderBy(n => n));

            session.RemoveAttribute("colour");
            // Removing a name that was never set does not throw.
            session.RemoveAttribute("never set");
            Assert.Equal(new[] { "size" }, session.GetAttributesNames());
            // A name read after it was removed throws KeyNotFoundException instead of returning
            // null.
            Assert.Throws<KeyNotFoundException>(() => session.GetAttribute("colour"));

            // A session passed on in serialized form keeps no named values, and takes new ones.
            DataContractSerializer serializer = new DataContractSerializer(typeof(ClientSession));
            MemoryStream stream = new MemoryStream();
            serializer.WriteObject(stream, session);
            stream.Position = 0;
            ClientSession copy = (ClientSession) serializer.ReadObject(stream);
            Assert.Equal(session.Identifier.Id, copy.Identifier.Id);
            // The copy keeps the identifier but no named values.
            Assert.Empty(copy.GetAttributesNames());
            // The copy still accepts new named values, so its attribute store works after
            // deserialization.
            copy.SetAttribute("colour", "green");
            Assert.Equal("green", copy.GetAttribute("colour"));
        }

        [Fact]
        public void Component_DescribesItselfAndStopsWorkingOnceDisposed()
        {
            TrackIt.Framework.Component.InstanceInformation information = Service.GetInstanceInformation();
            // The implementation class reported must be the one named in the component's
            // deployment settings.
            Assert.Equal(TrackIt.Core.SessionManagement.SessionManagement.ConfigurationManager.DeploymentSpec.ImplementationClass,
                         information.ImplementationClassName);
            Assert.Equal("Local", information.InstanceType);
            Assert.Equal(Environment.MachineName, Service.Host);
            // A local instance reports the machine name as its host and -1 as its port.
            Assert.Equal(-1, Service.Port);

            Service.OnRegister();
            Service.OnReinit(null);
            Service.OnRelease();
            Assert.False(Service.IsTechnicianLoggedIn(TomId));

            // Disposing here does not stop SessionTest.Dispose from disposing the service again at
            // the end of the test. A second Dispose that threw would fail the test.
            Service.Dispose();
            Assert.Throws<SessionManagementException>(() => Service.IsTechnicianLoggedIn(TomId));
        }
    }
}
