using System;

namespace TrackIt.Core.ClientSession
{
    /// <summary>
    /// Identifies a client session: the id of its stored record.
    /// </summary>
    [Serializable]
    public class ClientSessionIdentifier
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="id">The id of the session's record.</param>
        public ClientSessionIdentifier(int id)
        {
            Id = id;
        }

        /// <summary>
        /// Gets the id of the session's record.
        /// </summary>
        public int Id { get; }
    }
}
