namespace TrackIt.Core.Credential
{
    /// <summary>
    /// How a login is authenticated.
    /// </summary>
    public enum AuthenticationType
    {
        /// <summary>By the login name and the password stored here.</summary>
        Internal,

        /// <summary>By a Windows domain account, whose password Windows has checked.</summary>
        ActiveDirectory
    }
}
