using System;
using System.Xml.Linq;
using TrackIt.Framework.Component;

namespace TrackIt.Core.Configuration
{
    /// <summary>
    /// How a component is deployed, from its <c>Component</c> element in the settings file.
    /// </summary>
    public class DeploymentSpec
    {
        internal DeploymentSpec(XElement component)
        {
            ImplementationClass = (string) component.Attribute("ImplementationClass");
            InstanceCreationStrategy = (InstanceCreationStrategyType) Enum.Parse(typeof(InstanceCreationStrategyType),
                                                                                  (string) component.Attribute("InstanceCreationStrategy"));
            InterceptorClass = (string) component.Attribute("InterceptorClass") ?? string.Empty;
        }

        /// <summary>
        /// Gets the full name of the implementation class.
        /// </summary>
        public string ImplementationClass { get; }

        /// <summary>
        /// Gets how implementation instances are created.
        /// </summary>
        public InstanceCreationStrategyType InstanceCreationStrategy { get; }

        /// <summary>
        /// Gets the full name of the interceptor class; empty for the default interceptor.
        /// </summary>
        public string InterceptorClass { get; }
    }
}
