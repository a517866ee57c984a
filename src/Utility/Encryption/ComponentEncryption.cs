using System;
using System.Security.Cryptography;
using System.Text;

namespace TrackIt.Utility.Encryption
{
    /// <summary>
    /// Makes the passwords components authenticate themselves with.
    /// </summary>
    public static class ComponentEncryption
    {
        /// <summary>
        /// Derives a component's password from its name: the SHA-256 hash of the name, as hex.
        /// </summary>
        /// <param name="name">The component's name.</param>
        /// <returns>The password.</returns>
        public static string CreateComponentPassword(string name)
        {
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(name)));
        }
    }
}
