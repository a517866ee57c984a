namespace TrackIt.Core.Localization
{
    /// <summary>
    /// A technician's language.
    /// </summary>
    public class TechnicianLanguageConfiguration
    {
        /// <summary>Gets or sets the language the technician prefers.</summary>
        public LanguageDetail LanguagePreference { get; set; }
    }
}
