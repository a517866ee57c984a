namespace TrackIt.Framework.ErrorHandling
{
    /// <summary>
    /// Error codes shared by every component. Each component's own code enumeration is cast to this
    /// type and starts at its own thousand, so no two values meet.
    /// </summary>
    public enum ErrorCode
    {
        /// <summary>
        /// An error that no component code describes.
        /// </summary>
        Unexpected = 0,

        /// <summary>
        /// A component could not be initialized from its configuration.
        /// </summary>
        ComponentInitializationError
    }
}
