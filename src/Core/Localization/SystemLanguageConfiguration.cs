namespace TrackIt.Core.Localization
{
    /// <summary>
    /// The system's language and the languages it supports.
    /// </summary>
    public class SystemLanguageConfiguration
    {
        /// <summary>Gets or sets the system's language.</summary>
        public LanguageDetail SystemLanguage { get; set; }

        /// <summary>Gets or sets the supported languages.</summary>
        public LanguageDetailCollection SupportedLanguages { get; set; }
    }
}
