namespace TrackIt.Framework.Component
{
    /// <summary>
    /// Describes a deployed component instance.
    /// </summary>
    public class InstanceInformation
    {
        /// <summary>
        /// Initializes a new instance with the instance's details.
        /// </summary>
        public InstanceInformation(string instanceName, string componentName, string componentKind,
                                   string processName, string hostName, string port, string endpoint,
                                   string implementationClassName, string instanceType, string assemblyVersion)
        {
            InstanceName = instanceName;
            ComponentName = componentName;
            ComponentKind = componentKind;
            ProcessName = processName;
            HostName = hostName;
            Port = port;
            Endpoint = endpoint;
            ImplementationClassName = implementationClassName;
            InstanceType = instanceType;
            AssemblyVersion = assemblyVersion;
        }

        /// <summary>Gets the instance's name.</summary>
        public string InstanceName { get; }

        /// <summary>Gets the component's name.</summary>
        public string ComponentName { get; }

        /// <summary>Gets the kind of component.</summary>
        public string ComponentKind { get; }

        /// <summary>Gets the name of the process that hosts the instance.</summary>
        public string ProcessName { get; }

        /// <summary>Gets the host the instance runs on.</summary>
        public string HostName { get; }

        /// <summary>Gets the port the instance listens on.</summary>
        public string Port { get; }

        /// <summary>Gets the endpoint the instance is reached at.</summary>
        public string Endpoint { get; }

        /// <summary>Gets the full name of the implementation class.</summary>
        public string ImplementationClassName { get; }

        /// <summary>Gets where the instance runs (<see cref="ComponentInstanceType"/>).</summary>
        public string InstanceType { get; }

        /// <summary>Gets the version of the implementation's assembly.</summary>
        public string AssemblyVersion { get; }
    }
}
