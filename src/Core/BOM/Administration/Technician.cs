namespace TrackIt.Core.BOM.Administration
{
    /// <summary>
    /// A technician, who may also be an administrator.
    /// </summary>
    public class Technician
    {
        /// <summary>Gets or sets the record's id.</summary>
        public int Id { get; set; }

        /// <summary>Gets or sets the full name.</summary>
        public string Name { get; set; }

        /// <summary>Gets or sets the login name.</summary>
        public string Login { get; set; }

        /// <summary>Gets or sets the Windows domain account (DOMAIN\name).</summary>
        public string DomainUser { get; set; }

        /// <summary>Gets or sets the password of an Internal login.</summary>
        public string Password { get; set; }

        /// <summary>Gets or sets whether the technician is an administrator.</summary>
        public bool IsAdministrator { get; set; }

        /// <summary>Gets or sets the e-mail address.</summary>
        public Email Email { get; set; } = new Email();

        /// <summary>Gets or sets the licence the technician holds.</summary>
        public LicenseType LicenseType { get; set; } = new LicenseType();

        /// <summary>Gets or sets the technician's open sessions.</summary>
        public UserSessionCollection UserSessions { get; set; } = new UserSessionCollection();
    }
}
