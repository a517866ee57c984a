using System.Linq;
using Microsoft.EntityFrameworkCore;
using TrackIt.Core.BOM.Administration;
using TrackIt.Core.DataAccess;

namespace TrackIt.Core.DAO.Administration
{
    /// <summary>
    /// Stores, reads and deletes the records of open sessions.
    /// </summary>
    public sealed class UserSessionDAO
    {
        private static readonly UserSessionDAO _instance = new UserSessionDAO();

        private UserSessionDAO()
        {
        }

        /// <summary>Gets the single instance.</summary>
        public static UserSessionDAO Instance()
        {
            return _instance;
        }

        /// <summary>
        /// Adds a session, stored by the next <see cref="DBSession.SaveChanges"/>.
        /// </summary>
        public void Create(DBSession session, UserSession userSession)
        {
            session.Context.UserSessions.Add(userSession);
        }

        /// <summary>
        /// Deletes a session, at the next <see cref="DBSession.SaveChanges"/>; what it refers to is left alone.
        /// </summary>
        public void Delete(DBSession session, UserSession userSession)
        {
            session.Context.Entry(userSession).State = EntityState.Deleted;
        }

        /// <summary>
        /// Gets a session with its technician and user.
        /// </summary>
        /// <returns>The session, or null when none has the id.</returns>
        public UserSession Retrieve(DBSession session, object id)
        {
            int userSessionId = (int) id;
            return WithReferences(session).SingleOrDefault(s => s.Id == userSessionId);
        }

        /// <summary>
        /// Counts the sessions with an id: 1 when it is open, else 0.
        /// </summary>
        public int GetCountById(DBSession session, int id)
        {
            return session.Context.UserSessions.Count(s => s.Id == id);
        }

        /// <summary>
        /// Finds the sessions opened by a principal.
        /// </summary>
        public UserSessionCollection FindByPrincipalName(DBSession session, string principalName)
        {
            return ToCollection(WithReferences(session).Where(s => s.PrincipalName == principalName));
        }

        /// <summary>
        /// Finds the sessions opened by a principal or belonging to a technician.
        /// </summary>
        public UserSessionCollection FindByPrincipalNameOrTechnicianId(DBSession session, string principalName, int technicianId)
        {
            return ToCollection(WithReferences(session)
                                    .Where(s => s.PrincipalName == principalName || s.Technician.Id == technicianId));
        }

        /// <summary>
        /// Counts the sessions of technicians that hold a kind of licence.
        /// </summary>
        public int GetTechniciansByLicenseTypeCount(DBSession session, LicenseTypeValue licenseType)
        {
            return session.Context.UserSessions.Count(s => s.Technician.LicenseType.Value == licenseType);
        }

        private static IQueryable<UserSession> WithReferences(DBSession session)
        {
            return session.Context.UserSessions.Include(s => s.Technician).Include(s => s.User);
        }

        private static UserSessionCollection ToCollection(IQueryable<UserSession> query)
        {
            UserSessionCollection sessions = new UserSessionCollection();
            sessions.AddRange(query);
            return sessions;
        }
    }
}
