using System;
using System.Collections;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using TrackIt.Core.Credential;

namespace TrackIt.Core.DataAccess
{
    /// <summary>
    /// Opens database sessions and reads whole tables.
    /// </summary>
    public class DataAccess : IDisposable
    {
        /// <summary>Opens a session for a client.</summary>
        public DBSession OpenSession(SecurityCredentials credentials)
        {
            return DBSession.OpenNew(credentials);
        }

        /// <summary>Opens a session for a component.</summary>
        public DBSession OpenSystemSession(SecurityCredentials credentials)
        {
            return DBSession.OpenNew(credentials);
        }

        /// <summary>Opens a session for a component, with the given kind of connection.</summary>
        public DBSession OpenSystemSession(SecurityCredentials credentials, ConnectionType connectionType)
        {
            return DBSession.OpenNew(credentials);
        }

        /// <summary>
        /// Reads every stored object of a type, with the objects they refer to.
        /// </summary>
        /// <param name="session">The session to read with.</param>
        /// <param name="type">The type of the objects.</param>
        /// <returns>The objects.</returns>
        public IList RetrieveObjects(DBSession session, Type type)
        {
            IQueryable query = (IQueryable) typeof(DbContext).GetMethod(nameof(DbContext.Set), Type.EmptyTypes)
                .MakeGenericMethod(type).Invoke(session.Context, null);
            ArrayList objects = new ArrayList();
            foreach (object stored in query)
            {
                objects.Add(stored);
            }
            foreach (object stored in objects)
            {
                foreach (ReferenceEntry reference in session.Context.Entry(stored).References)
                {
                    if (!reference.IsLoaded && !reference.Metadata.TargetEntityType.IsOwned())
                    {
                        reference.Load();
                    }
                }
            }
            return objects;
        }

        /// <summary>
        /// Ends a session, storing its changes first when asked.
        /// </summary>
        /// <param name="session">The session.</param>
        /// <param name="commit">Whether the changes are stored.</param>
        public void CloseSession(DBSession session, bool commit)
        {
            if (commit)
            {
                session.SaveChanges();
            }
            session.Close();
        }

        /// <summary>
        /// Does nothing: the sessions are ended one by one.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
