using TrackIt.Core.Configuration;

namespace TrackIt.Framework.Component
{
    /// <summary>
    /// Gives access to the component framework's part of the settings file.
    /// </summary>
    public static class RampComponentConfiguration
    {
        /// <summary>
        /// Gets the settings file's <c>ComponentFramework</c> section.
        /// </summary>
        /// <returns>The section.</returns>
        public static ConfigurationSection GetComponentFrameworkConfigurationSection()
        {
            return new ConfigurationSection(ConfigurationReader.Root.Element("ComponentFramework"));
        }
    }
}
