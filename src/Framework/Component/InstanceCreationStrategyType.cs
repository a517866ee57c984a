namespace TrackIt.Framework.Component
{
    /// <summary>
    /// How a component's implementation instances are created.
    /// </summary>
    public enum InstanceCreationStrategyType
    {
        /// <summary>
        /// A new instance for every wrapper.
        /// </summary>
        AlwaysCreate,

        /// <summary>
        /// One instance shared by the whole process.
        /// </summary>
        Singleton
    }
}
