using System;
using Microsoft.EntityFrameworkCore;
using TrackIt.Core.Credential;

namespace TrackIt.Core.DataAccess
{
    /// <summary>
    /// A session with the database, over one Entity Framework context. Disposing it only disconnects,
    /// so the objects it loaded stay tracked for the next <see cref="Connect"/>; <see cref="Close"/>
    /// ends it.
    /// </summary>
    public class DBSession : IDisposable
    {
        private static readonly object _creationLock = new object();
        private static bool _databaseCreated;
        private readonly SessionManagementContext _context = new SessionManagementContext();

        private DBSession()
        {
            lock (_creationLock)
            {
                if (!_databaseCreated)
                {
                    _context.Database.EnsureCreated();
                    _databaseCreated = true;
                }
            }
        }

        /// <summary>
        /// Gets the Entity Framework context of the session.
        /// </summary>
        internal SessionManagementContext Context
        {
            get { return _context; }
        }

        /// <summary>
        /// Opens a new session; the tables are made when the database is first opened.
        /// </summary>
        /// <param name="credentials">The credentials the session is opened for.</param>
        /// <returns>The session.</returns>
        public static DBSession OpenNew(SecurityCredentials credentials)
        {
            return new DBSession();
        }

        /// <summary>
        /// Opens the connection.
        /// </summary>
        /// <returns>This session.</returns>
        public DBSession Connect()
        {
            _context.Database.OpenConnection();
            return this;
        }

        /// <summary>
        /// Stores the changes made to the objects the session tracks.
        /// </summary>
        public void SaveChanges()
        {
            _context.SaveChanges();
        }

        /// <summary>
        /// Tracks an object loaded by another session, as unchanged; what it refers to is left alone.
        /// </summary>
        /// <param name="entity">The object.</param>
        public void Attach(object entity)
        {
            _context.Entry(entity).State = EntityState.Unchanged;
        }

        /// <summary>
        /// Disconnects; the session can connect again.
        /// </summary>
        public void Dispose()
        {
            _context.Database.CloseConnection();
        }

        /// <summary>
        /// Ends the session.
        /// </summary>
        public void Close()
        {
            _context.Dispose();
        }
    }
}
