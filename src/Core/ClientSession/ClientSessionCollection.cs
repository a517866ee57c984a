using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace TrackIt.Core.ClientSession
{
    /// <summary>
    /// A read-only collection of client sessions.
    /// </summary>
    public class ClientSessionCollection : ReadOnlyCollection<IClientSession>
    {
        /// <summary>
        /// Initializes a new instance over the given sessions.
        /// </summary>
        /// <param name="sessions">The sessions.</param>
        public ClientSessionCollection(IList<IClientSession> sessions)
            : base(sessions)
        {
        }
    }
}
