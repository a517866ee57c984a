using System.Linq;
using Microsoft.EntityFrameworkCore;
using TrackIt.Core.BOM.Administration;
using TrackIt.Core.DataAccess;

namespace TrackIt.Core.DAO.Administration
{
    /// <summary>
    /// Reads technicians.
    /// </summary>
    public sealed class TechnicianDAO
    {
        private static readonly TechnicianDAO _instance = new TechnicianDAO();

        private TechnicianDAO()
        {
        }

        /// <summary>Gets the single instance.</summary>
        public static TechnicianDAO Instance()
        {
            return _instance;
        }

        /// <summary>
        /// Gets the technician with a login name.
        /// </summary>
        /// <exception cref="ObjectNotFoundException">No technician has it.</exception>
        public Technician GetByLogin(DBSession session, string login)
        {
            return UserDAO.Single(session.Context.Technicians.Where(t => t.Login == login), login);
        }

        /// <summary>
        /// Gets the technician with a domain account.
        /// </summary>
        /// <exception cref="ObjectNotFoundException">No technician has it.</exception>
        public Technician GetByDomainUser(DBSession session, string domainUser)
        {
            return UserDAO.Single(session.Context.Technicians.Where(t => t.DomainUser == domainUser), domainUser);
        }

        /// <summary>
        /// Counts the technicians that hold a kind of licence.
        /// </summary>
        public long GetLicensedCount(DBSession session, LicenseTypeValue licenseType)
        {
            return session.Context.Technicians.LongCount(t => t.LicenseType.Value == licenseType);
        }

        /// <summary>
        /// Gets a technician with its sessions.
        /// </summary>
        /// <returns>The technician, or null when no technician has the id.</returns>
        public Technician Retrieve(DBSession session, object id)
        {
            int technicianId = (int) id;
            return session.Context.Technicians.Include(t => t.UserSessions).SingleOrDefault(t => t.Id == technicianId);
        }
    }
}
