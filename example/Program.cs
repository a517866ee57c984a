/*
 * Reads commands from standard input one line at a time, splits each line into words and hands
 * them to Run. Run calls the session management component and prints the result. Sessions returned
 * by open and reopen are kept by id in a static dictionary, so later commands on that id use the
 * real session and its credentials. Errors of the component's BaseException kind are printed with
 * their type, numeric code and message. Parse and argument errors print the usage text, and any
 * other exception leaves Main. The component is disposed when input ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TrackIt.Core.ClientSession;
using TrackIt.Core.Credential;
using TrackIt.Core.SessionManagement;
using TrackIt.Core.SessionManagement.ClientSessionManagementImpl;
using TrackIt.Framework.ErrorHandling;

namespace TrackIt.Example
{
    /// <summary>
    /// Does the host's part: creates the session management component and runs one request a line
    /// from standard input, printing each result.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Printed both for an unknown command and for a line whose arguments are missing or
        /// malformed.
        /// </summary>
        private const string Usage =
            "usage: open TYPE LOGIN PASSWORD [close] | reopen TYPE LOGIN PASSWORD | valid|validate|keepalive|close|info ID" +
            " | list ADMINID | closelogin ADMINID TYPE LOGIN | closetech ADMINID TECHNICIANID... | closesessions ADMINID ID..." +
            " | loggedin TECHNICIANID";

        /// <summary>
        /// The sessions opened here, by id.
        /// </summary>
        private static readonly Dictionary<int, ClientSession> _sessions = new Dictionary<int, ClientSession>();

        public static void Main()
        {
            using (SessionManagement sessionManagement = SessionManagementFactory.GetInstance())
            {
                string line;
                // ReadLine returns null only at end of input, which ends the loop and then
                // disposes the component.
                while ((line = Console.ReadLine()) != null)
                {
                    // RemoveEmptyEntries keeps repeated spaces from making empty words, so a blank
                    // line yields zero words and is skipped.
                    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    if (words.Length == 0)
                    {
                        continue;
                    }
                    try
                    {
                        if (!Run(sessionManagement, words))
                        {
                            Console.WriteLine(Usage);
                        }
                    }
                    catch (BaseException e)
                    {
                        Console.WriteLine(e.GetType().Name + " " + (int) e.ErrorCode + ": " + e.Message);
                    }
                    catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
                    {
                        // Reading words[n] on a short line throws IndexOutOfRangeException,
                        // int.Parse throws FormatException on a non-number, and Enum.Parse throws
                        // ArgumentException on an unknown type name; each of these shows the
                        // usage.
                        Console.WriteLine(Usage);
                    }
                }
            }
        }

        /// <summary>
        /// Runs one request; false when the command is unknown.
        /// </summary>
        private static bool Run(SessionManagement sessionManagement, string[] words)
        {
            // Each case indexes its arguments directly from words[1], relying on Main's catch for
            // lines that are too short.
            switch (words[0])
            {
                case "open":
                    LoginInfo login = Login(words[1], words[2], words[3]);
                    // An optional fifth word sets CloseExistingSession only when it is exactly
                    // "close"; any other word leaves it false.
                    login.CloseExistingSession = words.Length > 4 && words[4] == "close";
                    // Keep records the new session before printing, so later commands with its id
                    // find it.
                    Print(Keep(sessionManagement.OpenSession(login)));
                    return true;
                case "reopen":
                    Print(Keep(sessionManagement.CloseExistingAndOpenNewSession(Login(words[1], words[2], words[3]))));
                    return true;
                case "valid":
                    Console.WriteLine(Session(words[1]).IsValid());
                    return true;
                case "validate":
                    Session(words[1]).Validate();
                    Console.WriteLine("valid");
                    return true;
                case "keepalive":
                    ClientSession alive = Session(words[1]);
                    alive.KeepAlive();
                    Console.WriteLine(alive.LastAccessTime.ToString("O"));
                    return true;
                case "close":
                    Session(words[1]).Close();
                    Console.WriteLine("closed");
                    return true;
                case "info":
                    ClientSessionInfo info = sessionManagement.GetClientSessionInfo(Session(words[1]).ClientCredentials);
                    Console.WriteLine("session " + info.Identifier.Id + " " + info.SessionType + " " + info.ClientFullName +
                                      ", principal " + info.PrincipalName + ", host " + info.LoginHostName +
                                      ", culture " + info.UserCultureName + "/" + info.DefaultCultureName);
                    return true;
                case "list":
                    // The admin's session id supplies the credentials. Each returned session is
                    // cast to ClientSession only so Print can show its fields.
                    foreach (IClientSession session in sessionManagement.GetAllSessions(Credentials(words[1])))
                    {
                        Print((ClientSession) session);
                    }
                    Console.WriteLine("end of list");
                    return true;
                case "closelogin":
                    // The password is null because this command identifies the login by its type
                    // and name alone.
                    sessionManagement.CloseSession(Credentials(words[1]), Login(words[2], words[3], null));
                    Console.WriteLine("closed");
                    return true;
                case "closetech":
                    // Every word after ADMINID is a technician id. For example, "closetech 5 7"
                    // gives [7] and the single-id overload, while "closetech 5 7 8" gives [7, 8]
                    // and CloseSessions.
                    int[] technicianIds = words.Skip(2).Select(int.Parse).ToArray();
                    if (technicianIds.Length == 1)
                    {
                        sessionManagement.CloseSession(Credentials(words[1]), technicianIds[0]);
                    }
                    else
                    {
                        sessionManagement.CloseSessions(Credentials(words[1]), technicianIds);
                    }
                    Console.WriteLine("closed");
                    return true;
                case "closesessions":
                    sessionManagement.CloseSessions(Credentials(words[1]),
                                                    words.Skip(2).Select(id => (IClientSession) Session(id)).ToList());
                    Console.WriteLine("closed");
                    return true;
                case "loggedin":
                    Console.WriteLine(sessionManagement.IsTechnicianLoggedIn(int.Parse(words[1])));
                    return true;
                default:
                    // Tells Main to print the usage.
                    return false;
            }
        }

        /// <summary>
        /// Makes the login of TYPE LOGIN PASSWORD; a login with a backslash is an ActiveDirectory login.
        /// </summary>
        private static LoginInfo Login(string type, string name, string password)
        {
            // "DOMAIN\name" gives an ActiveDirectory login whose DomainLoginName, and so
            // PrincipalName, is that account. A name without a backslash gives an Internal login
            // with DomainLoginName null.
            bool domain = name.Contains('\\');
            return new LoginInfo
            {
                LoginType = Enum.Parse<LoginType>(type),
                AuthenticationType = domain ? AuthenticationType.ActiveDirectory : AuthenticationType.Internal,
                LoginName = name,
                DomainLoginName = domain ? name : null,
                Password = password,
                ApplicationName = "Example"
            };
        }

        /// <summary>
        /// Casts the returned session to ClientSession and stores it under its id. A later session
        /// with the same id replaces the earlier entry.
        /// </summary>
        private static ClientSession Keep(IClientSession session)
        {
            ClientSession clientSession = (ClientSession) session;
            _sessions[clientSession.Identifier.Id] = clientSession;
            return clientSession;
        }

        /// <summary>
        /// Gets the session opened here with an id, or one that only carries the id.
        /// </summary>
        private static ClientSession Session(string id)
        {
            ClientSession session;
            // A known id returns the kept session. Any other id, say "42", returns a new, unstored
            // ClientSession whose only set field is Identifier 42.
            return _sessions.TryGetValue(int.Parse(id), out session)
                       ? session
                       : new ClientSession { Identifier = new ClientSessionIdentifier(int.Parse(id)) };
        }

        private static SecurityCredentials Credentials(string id)
        {
            return Session(id).ClientCredentials;
        }

        private static void Print(ClientSession session)
        {
            Console.WriteLine("session " + session.Identifier.Id + " " + session.SessionType + " " + session.ClientFullName +
                              ", principal " + session.PrincipalName + ", application " + session.Application);
        }
    }
}
