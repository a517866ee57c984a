namespace TrackIt.Core.Security
{
    /// <summary>
    /// Creates the security service.
    /// </summary>
    public static class SecurityFactory
    {
        /// <summary>
        /// Gets a new security service.
        /// </summary>
        public static Security GetInstance()
        {
            return new Security();
        }
    }
}
