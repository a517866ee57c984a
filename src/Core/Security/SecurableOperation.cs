namespace TrackIt.Core.Security
{
    /// <summary>
    /// An operation whose use is authorized.
    /// </summary>
    public class SecurableOperation
    {
        /// <summary>Initializes a new instance.</summary>
        /// <param name="module">The module the operation belongs to.</param>
        /// <param name="name">The operation's name.</param>
        /// <param name="description">The operation's description.</param>
        public SecurableOperation(string module, string name, string description)
        {
            Module = module;
            Name = name;
            Description = description;
        }

        /// <summary>Gets the module the operation belongs to.</summary>
        public string Module { get; }

        /// <summary>Gets the operation's name.</summary>
        public string Name { get; }

        /// <summary>Gets the operation's description.</summary>
        public string Description { get; }
    }
}
