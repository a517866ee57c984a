using System.Linq;

namespace TrackIt.Core.Configuration
{
    /// <summary>
    /// Gives access to one named component's settings.
    /// </summary>
    public class ComponentConfigurationManager
    {
        private readonly string _componentName;

        /// <summary>
        /// Initializes a new instance for the named component.
        /// </summary>
        /// <param name="componentName">The component's name in the settings file.</param>
        public ComponentConfigurationManager(string componentName)
        {
            _componentName = componentName;
        }

        /// <summary>
        /// Gets the component's deployment, read from its <c>Component</c> element.
        /// </summary>
        public DeploymentSpec DeploymentSpec
        {
            get
            {
                return new DeploymentSpec(ConfigurationReader.Root.Elements("Component")
                                              .Single(e => (string) e.Attribute("Name") == _componentName));
            }
        }
    }
}
