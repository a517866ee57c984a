namespace TrackIt.Core.Localization
{
    /// <summary>
    /// A supported language: its translation id and its culture.
    /// </summary>
    public class LanguageDetail
    {
        /// <summary>Initializes a new instance.</summary>
        public LanguageDetail(int translatId, string cultureName)
        {
            TranslatId = translatId;
            CultureName = cultureName;
        }

        /// <summary>Gets the translation id.</summary>
        public int TranslatId { get; }

        /// <summary>Gets the culture name.</summary>
        public string CultureName { get; }
    }
}
