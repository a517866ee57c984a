using System.Linq;
using System.Xml.Linq;
using TrackIt.Core.Configuration;

namespace TrackIt.Core.Localization
{
    /// <summary>
    /// Reads the <c>Localization</c> section of the settings file.
    /// </summary>
    public class LocalizationConfigurationManager
    {
        /// <summary>
        /// Gets the system's language and the supported languages.
        /// </summary>
        public SystemLanguageConfiguration SystemLanguageConfiguration
        {
            get
            {
                LanguageDetailCollection languages = new LanguageDetailCollection();
                foreach (XElement language in Section.Elements("Language"))
                {
                    languages.Add(new LanguageDetail((int) language.Attribute("TranslatId"),
                                                     (string) language.Attribute("CultureName")));
                }
                return new SystemLanguageConfiguration
                {
                    SystemLanguage = Find(languages, (string) Section.Attribute("SystemLanguage")),
                    SupportedLanguages = languages
                };
            }
        }

        /// <summary>
        /// Gets a technician's language: the one set on its <c>Technician</c> line, else the system's.
        /// </summary>
        /// <param name="login">The technician's login name.</param>
        public TechnicianLanguageConfiguration GetTechnicianLanguageConfiguration(string login)
        {
            SystemLanguageConfiguration system = SystemLanguageConfiguration;
            XElement technician = Section.Elements("Technician").FirstOrDefault(e => (string) e.Attribute("Login") == login);
            return new TechnicianLanguageConfiguration
            {
                LanguagePreference = technician == null
                                         ? system.SystemLanguage
                                         : Find(system.SupportedLanguages, (string) technician.Attribute("CultureName"))
            };
        }

        private static XElement Section
        {
            get { return ConfigurationReader.Root.Element("Localization"); }
        }

        /// <summary>
        /// Gets the supported language of a culture; a culture that is not listed gets translation id 0.
        /// </summary>
        private static LanguageDetail Find(LanguageDetailCollection languages, string cultureName)
        {
            return languages.FirstOrDefault(l => l.CultureName == cultureName) ?? new LanguageDetail(0, cultureName);
        }
    }
}
