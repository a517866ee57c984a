namespace TrackIt.Core.Credential
{
    /// <summary>
    /// What a client gives to open a session.
    /// </summary>
    public class LoginInfo
    {
        /// <summary>Gets or sets who logs in.</summary>
        public LoginType LoginType { get; set; }

        /// <summary>Gets or sets how the login is authenticated.</summary>
        public AuthenticationType AuthenticationType { get; set; }

        /// <summary>Gets or sets the login name.</summary>
        public string LoginName { get; set; }

        /// <summary>Gets or sets the domain account (DOMAIN\name) of an ActiveDirectory login.</summary>
        public string DomainLoginName { get; set; }

        /// <summary>Gets or sets the password of an Internal login.</summary>
        public string Password { get; set; }

        /// <summary>Gets or sets the name of the client application.</summary>
        public string ApplicationName { get; set; }

        /// <summary>Gets or sets whether sessions already open for this login are closed first.</summary>
        public bool CloseExistingSession { get; set; }

        /// <summary>Gets or sets the token to issue the credentials under; when empty a new one is made.</summary>
        public string CredentialsToken { get; set; }

        /// <summary>
        /// Gets the name of the principal: the domain account for an ActiveDirectory login, else the login name.
        /// </summary>
        public string PrincipalName
        {
            get { return AuthenticationType == AuthenticationType.ActiveDirectory ? DomainLoginName : LoginName; }
        }
    }
}
