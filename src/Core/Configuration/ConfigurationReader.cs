using System;
using System.IO;
using System.Xml.Linq;

namespace TrackIt.Core.Configuration
{
    /// <summary>
    /// Reads the settings file, SessionManagement.config, once from the folder of this assembly.
    /// </summary>
    internal static class ConfigurationReader
    {
        private static readonly Lazy<XElement> _root = new Lazy<XElement>(
            () => XElement.Load(Path.Combine(Path.GetDirectoryName(typeof(ConfigurationReader).Assembly.Location),
                                             "SessionManagement.config")));

        /// <summary>
        /// Gets the settings file's root element.
        /// </summary>
        internal static XElement Root
        {
            get { return _root.Value; }
        }
    }
}
