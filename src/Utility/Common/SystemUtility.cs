using System;

namespace TrackIt.Utility.Common
{
    /// <summary>
    /// Facts about the running system.
    /// </summary>
    public static class SystemUtility
    {
        /// <summary>
        /// Gets the id of the current managed thread.
        /// </summary>
        public static int CurrentThreadId
        {
            get { return Environment.CurrentManagedThreadId; }
        }

        /// <summary>
        /// Gets the version of the assembly that defines an object's type.
        /// </summary>
        /// <param name="instance">The object.</param>
        /// <returns>The version, as text.</returns>
        public static string GetAssemblyVersionAsString(object instance)
        {
            return instance.GetType().Assembly.GetName().Version.ToString();
        }
    }
}
