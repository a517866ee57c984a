namespace TrackIt.Core.Localization
{
    /// <summary>
    /// The languages of the system, from the settings file, and the culture in use.
    /// </summary>
    public static class Localization
    {
        private static readonly LocalizationConfigurationManager _configurationManager =
            new LocalizationConfigurationManager();

        /// <summary>
        /// Gets the language settings.
        /// </summary>
        public static LocalizationConfigurationManager ConfigurationManager
        {
            get { return _configurationManager; }
        }

        /// <summary>
        /// Gets or sets the name of the culture in use.
        /// </summary>
        public static string DefaultCultureName { get; set; }
    }
}
