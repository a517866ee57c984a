using System;

namespace TrackIt.Core.Credential
{
    /// <summary>
    /// Credentials issued by the security service: whom they were issued to, and the token that
    /// identifies them.
    /// </summary>
    [Serializable]
    public class SecurityCredentials
    {
        /// <summary>
        /// Initializes a new, empty instance.
        /// </summary>
        public SecurityCredentials()
        {
        }

        /// <summary>
        /// Gets or sets the name of the principal the credentials were issued to.
        /// </summary>
        public string PrincipalName { get; set; }

        /// <summary>
        /// Gets or sets the token that identifies the credentials.
        /// </summary>
        public string Token { get; set; }
    }
}
