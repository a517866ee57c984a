using System.Linq;
using System.Xml.Linq;

namespace TrackIt.Core.Configuration
{
    /// <summary>
    /// A section of the settings file that holds named parameters.
    /// </summary>
    public class ConfigurationSection
    {
        private readonly XElement _element;

        internal ConfigurationSection(XElement element)
        {
            _element = element;
        }

        /// <summary>
        /// Gets the section's <c>Parameter</c> element of the given name.
        /// </summary>
        /// <param name="name">The parameter's name.</param>
        /// <returns>The parameter, or null when the section has none of that name.</returns>
        public ConfigurationParameter GetParameter(string name)
        {
            XElement parameter = _element.Elements("Parameter").FirstOrDefault(e => (string) e.Attribute("Name") == name);
            return parameter == null ? null : new ConfigurationParameter(parameter);
        }
    }
}
