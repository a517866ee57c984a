using System;

namespace TrackIt.Framework.Component
{
    /// <summary>
    /// Creates a new instance on every call.
    /// </summary>
    public class AlwaysCreateInstanceCreationStrategy : IInstanceCreationStrategy
    {
        /// <summary>
        /// Creates a new instance of the named class.
        /// </summary>
        /// <param name="className">The full name of the class.</param>
        /// <returns>The new instance.</returns>
        public object GetInstance(string className)
        {
            return Activator.CreateInstance(Type.GetType(className));
        }
    }
}
