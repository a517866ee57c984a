namespace TrackIt.Core.ClientSession
{
    /// <summary>
    /// What the server keeps about an open client session.
    /// </summary>
    public class ClientSessionInfo
    {
        /// <summary>Gets or sets the session's identifier.</summary>
        public ClientSessionIdentifier Identifier { get; set; }

        /// <summary>Gets or sets the name of the principal that opened the session.</summary>
        public string PrincipalName { get; set; }

        /// <summary>Gets or sets the client's login name.</summary>
        public string ClientLoginName { get; set; }

        /// <summary>Gets or sets the client's full name.</summary>
        public string ClientFullName { get; set; }

        /// <summary>Gets or sets the client's password.</summary>
        public string ClientPassword { get; set; }

        /// <summary>Gets or sets the id of the client's technician or user record (0 for an administrator).</summary>
        public int ClientIdentifier { get; set; }

        /// <summary>Gets or sets the client's e-mail address.</summary>
        public string ClientEmailAddress { get; set; }

        /// <summary>Gets or sets whose session it is.</summary>
        public SessionType SessionType { get; set; }

        /// <summary>Gets or sets the computer the session was opened on.</summary>
        public string LoginHostName { get; set; }

        /// <summary>Gets or sets the client's culture name.</summary>
        public string UserCultureName { get; set; }

        /// <summary>Gets or sets the system's culture name.</summary>
        public string DefaultCultureName { get; set; }
    }
}
