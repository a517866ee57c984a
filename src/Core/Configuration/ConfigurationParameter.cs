using System.Xml.Linq;

namespace TrackIt.Core.Configuration
{
    /// <summary>
    /// A named parameter of a configuration section.
    /// </summary>
    public class ConfigurationParameter
    {
        private readonly XElement _element;

        internal ConfigurationParameter(XElement element)
        {
            _element = element;
        }

        /// <summary>
        /// Gets one of the parameter's attributes.
        /// </summary>
        /// <param name="name">The attribute's name.</param>
        /// <returns>The attribute, or null when the parameter has none of that name.</returns>
        public XAttribute GetAttribute(string name)
        {
            return _element.Attribute(name);
        }
    }
}
