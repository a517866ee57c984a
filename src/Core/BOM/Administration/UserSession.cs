using System;

namespace TrackIt.Core.BOM.Administration
{
    /// <summary>
    /// The stored record of an open client session.
    /// </summary>
    public class UserSession
    {
        /// <summary>Gets or sets the record's id, which is the session's identifier.</summary>
        public int Id { get; set; }

        /// <summary>Gets or sets when the session was opened.</summary>
        public DateTime LogonTime { get; set; }

        /// <summary>Gets or sets when the session was last used.</summary>
        public DateTime LastAccessDateTime { get; set; }

        /// <summary>Gets or sets the computer the session was opened on.</summary>
        public string ComputerName { get; set; }

        /// <summary>Gets or sets the token of the credentials issued for the session.</summary>
        public string CredentialKey { get; set; }

        /// <summary>Gets or sets the name of the principal that opened the session.</summary>
        public string PrincipalName { get; set; }

        /// <summary>Gets or sets the application the session was opened from.</summary>
        public string ApplicationName { get; set; }

        /// <summary>Gets or sets the system's culture name.</summary>
        public string DefaultSystemCulture { get; set; }

        /// <summary>Gets or sets the client's culture name.</summary>
        public string CurrentSystemCulture { get; set; }

        /// <summary>Gets or sets the technician whose session it is; null for others.</summary>
        public Technician Technician { get; set; }

        /// <summary>Gets or sets the user whose session it is; null for others.</summary>
        public User User { get; set; }
    }
}
