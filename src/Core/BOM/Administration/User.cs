namespace TrackIt.Core.BOM.Administration
{
    /// <summary>
    /// A self-service user.
    /// </summary>
    public class User
    {
        /// <summary>Gets or sets the record's id.</summary>
        public int Id { get; set; }

        /// <summary>Gets or sets the full name.</summary>
        public string FullName { get; set; }

        /// <summary>Gets or sets the login name.</summary>
        public string Login { get; set; }

        /// <summary>Gets or sets the Windows domain account (DOMAIN\name).</summary>
        public string DomainUser { get; set; }

        /// <summary>Gets or sets the e-mail address; null when there is none.</summary>
        public Email Email { get; set; }

        /// <summary>Gets or sets the preferred language, a TranslatId of the settings file.</summary>
        public int LanguagePreference { get; set; }

        /// <summary>Gets or sets the user's self-service rights.</summary>
        public SelfService SelfService { get; set; } = new SelfService();

        /// <summary>Gets or sets the user's open sessions.</summary>
        public UserSessionCollection UserSessions { get; set; } = new UserSessionCollection();
    }
}
