namespace TrackIt.Framework.Component
{
    /// <summary>
    /// Obtains the instance of a component's implementation class.
    /// </summary>
    public interface IInstanceCreationStrategy
    {
        /// <summary>
        /// Gets an instance of the named class.
        /// </summary>
        /// <param name="className">The full name of the class.</param>
        /// <returns>The instance.</returns>
        object GetInstance(string className);
    }
}
