namespace TrackIt.Core.Credential
{
    /// <summary>
    /// Error codes of the credentials, from 2000.
    /// </summary>
    public enum CredentialsErrorCode
    {
        /// <summary>The current thread holds no client credentials.</summary>
        NoCredentialsInContext = 2000
    }
}
