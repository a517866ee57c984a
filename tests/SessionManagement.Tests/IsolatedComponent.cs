using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;

namespace SessionManagement.Tests
{
    /// <summary>
    /// Loads the component afresh, as a new process would, beside a settings file with another
    /// creation strategy and interceptor class. This test assembly is loaded with it, so that an
    /// interceptor class of the tests can be configured.
    /// </summary>
    internal sealed class IsolatedComponent : AssemblyLoadContext
    {
        private readonly string _folder = Directory.CreateTempSubdirectory().FullName;
        private Assembly _component;
        private Assembly _tests;

        public IsolatedComponent(string creationStrategy, string interceptorClass)
        {
            string original = typeof(TrackIt.Core.SessionManagement.SessionManagementFactory).Assembly.Location;
            File.Copy(original, Path.Combine(_folder, "SessionManagement.dll"));
            File.WriteAllText(Path.Combine(_folder, "SessionManagement.config"),
                              File.ReadAllText(Path.Combine(Path.GetDirectoryName(original), "SessionManagement.config"))
                                  .Replace("InstanceCreationStrategy=\"Singleton\"", "InstanceCreationStrategy=\"" + creationStrategy + "\"")
                                  .Replace("InterceptorClass=\"\"", "InterceptorClass=\"" + interceptorClass + "\""));
        }

        /// <summary>
        /// Gets a new service from the fresh component's factory.
        /// </summary>
        public dynamic GetInstance()
        {
            try
            {
                return Load(new AssemblyName("SessionManagement"))
                    .GetType("TrackIt.Core.SessionManagement.SessionManagementFactory").GetMethod("GetInstance").Invoke(null, null);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        /// <summary>
        /// Makes a login of the fresh component.
        /// </summary>
        public dynamic Login(int loginType, string name, string password)
        {
            Type type = Load(new AssemblyName("SessionManagement")).GetType("TrackIt.Core.Credential.LoginInfo");
            dynamic login = Activator.CreateInstance(type);
            login.LoginType = (dynamic) Enum.ToObject(type.GetProperty("LoginType").PropertyType, loginType);
            login.LoginName = name;
            login.Password = password;
            return login;
        }

        /// <summary>
        /// Gets a type of the tests as the fresh component sees them.
        /// </summary>
        public Type TestType(string name)
        {
            return Load(new AssemblyName("SessionManagement.Tests")).GetType(name);
        }

        protected override Assembly Load(AssemblyName assemblyName)
        {
            switch (assemblyName.Name)
            {
                case "SessionManagement":
                    return _component ?? (_component = LoadFromAssemblyPath(Path.Combine(_folder, "SessionManagement.dll")));
                case "SessionManagement.Tests":
                    return _tests ?? (_tests = LoadFromAssemblyPath(typeof(IsolatedComponent).Assembly.Location));
                default:
                    return null;
            }
        }
    }
}
