using System.Collections.Generic;
using System.Linq;
using TrackIt.Core.BOM.Administration;
using TrackIt.Core.DataAccess;

namespace TrackIt.Core.DAO.Administration
{
    /// <summary>
    /// Reads self-service users.
    /// </summary>
    public sealed class UserDAO
    {
        private static readonly UserDAO _instance = new UserDAO();

        private UserDAO()
        {
        }

        /// <summary>Gets the single instance.</summary>
        public static UserDAO Instance()
        {
            return _instance;
        }

        /// <summary>
        /// Gets the user with a login name.
        /// </summary>
        /// <exception cref="ObjectNotFoundException">No user has it.</exception>
        public User GetByLogin(DBSession session, string login)
        {
            return Single(session.Context.Users.Where(u => u.Login == login), login);
        }

        /// <summary>
        /// Gets the user with a domain account.
        /// </summary>
        /// <exception cref="ObjectNotFoundException">No user has it.</exception>
        public User GetByDomainUser(DBSession session, string domainUser)
        {
            return Single(session.Context.Users.Where(u => u.DomainUser == domainUser), domainUser);
        }

        /// <summary>
        /// Counts the users that hold a self-service licence.
        /// </summary>
        public int GetLicensedCount(DBSession session)
        {
            return session.Context.Users.Count(u => u.SelfService.IsLicensed);
        }

        /// <summary>
        /// Gets the one object a look-up finds.
        /// </summary>
        /// <exception cref="ObjectNotFoundException">It finds none.</exception>
        /// <exception cref="MultipleObjectsFoundException">It finds more than one.</exception>
        internal static T Single<T>(IQueryable<T> query, string key)
        {
            List<T> found = query.Take(2).ToList();
            if (found.Count == 0)
            {
                throw new ObjectNotFoundException(typeof(T).Name, key);
            }
            if (found.Count > 1)
            {
                throw new MultipleObjectsFoundException(typeof(T).Name, key);
            }
            return found[0];
        }
    }
}
