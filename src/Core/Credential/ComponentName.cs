namespace TrackIt.Core.Credential
{
    /// <summary>
    /// The name and password a component authenticates itself with.
    /// </summary>
    public class ComponentName
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="name">The component's name.</param>
        /// <param name="password">The component's password.</param>
        public ComponentName(string name, string password)
        {
            Name = name;
            Password = password;
        }

        /// <summary>Gets the component's name.</summary>
        public string Name { get; }

        /// <summary>Gets the component's password.</summary>
        public string Password { get; }
    }
}
