using System;
using System.Collections.Concurrent;

namespace TrackIt.Framework.Component
{
    /// <summary>
    /// Creates one instance per class name for the whole process.
    /// </summary>
    public class SingletonInstanceCreationStrategy : IInstanceCreationStrategy
    {
        private static readonly ConcurrentDictionary<string, Lazy<object>> _instances =
            new ConcurrentDictionary<string, Lazy<object>>();

        /// <summary>
        /// Gets the process's single instance of the named class, creating it on first use.
        /// </summary>
        /// <param name="className">The full name of the class.</param>
        /// <returns>The shared instance.</returns>
        public object GetInstance(string className)
        {
            return _instances.GetOrAdd(className,
                                       name => new Lazy<object>(() => Activator.CreateInstance(Type.GetType(name))))
                .Value;
        }
    }
}
