namespace TrackIt.Core.Security
{
    /// <summary>
    /// Error codes of the security service, from 3000.
    /// </summary>
    public enum SecurityErrorCode
    {
        /// <summary>The login or component is unknown, or its password is wrong.</summary>
        InvalidLoginInformation = 3000,

        /// <summary>The credentials may not perform the operation.</summary>
        NotAuthorized
    }
}
