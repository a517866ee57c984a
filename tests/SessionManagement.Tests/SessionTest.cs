/*
 * Gives every test class a new service from the factory and a database emptied and refilled in its
 * constructor. It also gives helpers that write and read that database directly over
 * Microsoft.Data.Sqlite. xUnit builds a new instance for each test, so each test starts from the
 * same rows, and Dispose releases the service afterwards. Parallel test runs are turned off for
 * the assembly because all tests share one database file and the component's shared state.
 */
using System;
using Microsoft.Data.Sqlite;
using TrackIt.Core.ClientSession;
using TrackIt.Core.Credential;
using TrackIt.Core.SessionManagement;
using TrackIt.Core.SessionManagement.ClientSessionManagementImpl;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SessionManagement.Tests
{
    /// <summary>
    /// Gives each test the component as the host gets it, over the shipped settings file, and a
    /// database emptied and filled with an administrator, a technician and a self-service user.
    /// </summary>
    public abstract class SessionTest : IDisposable
    {
        /// <summary>
        /// Each test gets its own service from the factory, disposed in Dispose.
        /// </summary>
        protected readonly TrackIt.Core.SessionManagement.SessionManagement Service = SessionManagementFactory.GetInstance();
        protected readonly int AdminId;
        protected readonly int TomId;
        protected readonly int UnaId;

        protected SessionTest()
        {
            // The component makes the tables when it first opens the database.
            Service.IsValidSession(new ClientSessionIdentifier(0));
            // The delete runs only after the call above has let the component create the tables.
            Execute("DELETE FROM UserSessions; DELETE FROM Users; DELETE FROM Technicians");
            // The administrator has an internal login with a password, a domain account and the
            // administrator flag. The technician on the next line has all of these except the
            // flag.
            AdminId = AddTechnician("Ada Admin", "admin", @"CORP\ada", "secret", true);
            TomId = AddTechnician("Tom Tech", "tom", @"CORP\tom", "pw", false);
            // A self-service user with an internal password, inserted directly because there is no
            // helper for users.
            UnaId = Insert("INSERT INTO Users (FullName, Login, LanguagePreference, SelfService_IsLicensed, " +
                           "SelfService_AuthorizationInfo_Internal_Password) VALUES ('Una User', 'una', 2, 1, $p)", "pw");
        }

        public void Dispose()
        {
            Service.Dispose();
        }

        protected static LoginInfo Login(LoginType type, string name, string password = null, bool closeExisting = false)
        {
            // A backslash marks a domain login. For example, CORP\tom gets Active Directory
            // authentication with CORP\tom as its domain login name, while tom gets internal
            // authentication and no domain name.
            bool domain = name.Contains('\\');
            return new LoginInfo
            {
                LoginType = type,
                AuthenticationType = domain ? AuthenticationType.ActiveDirectory : AuthenticationType.Internal,
                LoginName = name,
                DomainLoginName = domain ? name : null,
                Password = password,
                ApplicationName = "Tests",
                CloseExistingSession = closeExisting
            };
        }

        protected ClientSession OpenAdministrator()
        {
            return (ClientSession) Service.OpenSession(Login(LoginType.Administrator, "admin", "secret"));
        }

        protected static int AddTechnician(string name, string login, string domainUser, string password, bool administrator)
        {
            // The values fill $p to $p4 in the order given. The email address and licence type are
            // the same for every technician.
            return Insert("INSERT INTO Technicians (Name, Login, DomainUser, Password, IsAdministrator, Email_Address, " +
                          "LicenseType_Value) VALUES ($p, $p1, $p2, $p3, $p4, 'x@example.com', 1)",
                          name, login, domainUser, password, administrator);
        }

        /// <summary>
        /// Stores a session as another program would have opened it.
        /// </summary>
        protected static int AddSession(string principalName, int? technicianId, int? userId, string application = "Desk",
                                        string computer = "PC1")
        {
            // A new GUID gives every stored session its own credential key. Null technician or
            // user ids are stored as NULL through Scalar.
            return Insert("INSERT INTO UserSessions (LogonTime, LastAccessDateTime, ComputerName, CredentialKey, " +
                          "PrincipalName, ApplicationName, TechnicianId, UserId) VALUES ('2026-01-01 00:00:00', " +
                          "'2026-01-01 00:00:00', $p, $p1, $p2, $p3, $p4, $p5)",
                          computer, Guid.NewGuid().ToString(), principalName, application, technicianId, userId);
        }

        protected static bool SessionStored(int id)
        {
            // SQLite returns COUNT as a long, so it is cast before the comparison.
            return (long) Scalar("SELECT COUNT(*) FROM UserSessions WHERE Id = $p", id) == 1;
        }

        protected static void Execute(string sql, params object[] values)
        {
            Scalar(sql, values);
        }

        protected static int Insert(string sql, params object[] values)
        {
            // The insert returns no rows, so the scalar is the value of last_insert_rowid, a long
            // that is narrowed to int.
            return (int) (long) Scalar(sql + "; SELECT last_insert_rowid()", values);
        }

        /// <summary>
        /// Runs SQL whose values are the parameters $p, $p1, $p2, ...
        /// </summary>
        protected static object Scalar(string sql, params object[] values)
        {
            // Each call opens its own connection to the database the component uses, so no
            // connection is held between calls.
            using (SqliteConnection connection = new SqliteConnection("Data Source=SessionManagement.db"))
            {
                connection.Open();
                SqliteCommand command = connection.CreateCommand();
                command.CommandText = sql;
                for (int i = 0; i < values.Length; i++)
                {
                    // The first value is named $p and later ones $p1, $p2 and so on. For example,
                    // three values bind $p, $p1 and $p2. A null value is bound as DBNull so it is
                    // stored as NULL.
                    command.Parameters.AddWithValue(i == 0 ? "$p" : "$p" + i, values[i] ?? DBNull.Value);
                }
                return command.ExecuteScalar();
            }
        }
    }
}
