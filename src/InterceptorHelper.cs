using System;
using TrackIt.Framework.ErrorHandling;
using TrackIt.Utility.Common;
using TrackIt.Utility.Common.Logging;

namespace TrackIt.Core.SessionManagement.ClientSessionManagementImpl
{
    /// <summary>
    /// Interceptor type resolution is cached in statics once it succeeds, so the configuration is
    /// read once per application domain; a failed read is tried again, and reported, on every call.
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCode]
    internal static class InterceptorHelper
    {
        /// <summary>
        /// This stays null when no interceptor class is configured, and every call then creates the
        /// default interceptor.
        /// </summary>
        private static Type _interceptorClassReflectedType;
        private static volatile bool _interceptorClassInitialized;

        /// <summary>
        /// Gets session management interceptor instance.
        /// </summary>
        /// <returns>SessionManagementInterceptor instance.</returns>
        public static SessionManagementInterceptor GetInterceptorInstance()
        {
            SessionManagementInterceptor interceptor = null;
            // Double-lock pattern.
            if (!_interceptorClassInitialized)
            {
                lock (_interceptorCreationLock)
                {
                    if (!_interceptorClassInitialized)
                    {
                        // The flag is set only once resolution has succeeded, so a misconfigured
                        // interceptor class is reported to every caller.
                        // Initialize interceptor type if it is defined in deployment
                        // configuration using InterceptorClass key.
                        String interceptorClassName;
                        try
                        {
                            interceptorClassName = SessionManagement.ConfigurationManager.DeploymentSpec.InterceptorClass;
                            if (interceptorClassName.IsNotEmptyOrNullString())
                            {
                                // Type.GetType returns null for a name it cannot resolve, for
                                // example a missing assembly, and that is turned into an
                                // initialization error below.
                                _interceptorClassReflectedType = Type.GetType(interceptorClassName);
                                if (_interceptorClassReflectedType == null)
                                {
                                    throw new SessionManagementException(ErrorCode.ComponentInitializationError,
                                                                         "Service Interceptor type: " +
                                                                         interceptorClassName);
                                }
                            }
                            _interceptorClassInitialized = true;
                        }
                        catch (BaseException)
                        {
                            throw;
                        }
                        catch (Exception e)
                        {
                            throw new SessionManagementException(e, ErrorCode.ComponentInitializationError,
                                                                 "Service Interceptor");
                        }
                    }
                }
            }
            /*
             * 
             * BEGIN : Generation of object of main service class specific to Local and InProcess usage.
             */
            if (_interceptorClassReflectedType != null)
            {
                // Create an instance based on given class type.
                interceptor =
                    (SessionManagementInterceptor) Activator.CreateInstance(_interceptorClassReflectedType);
            }
            else
            {
                // Create an instance of the generic interceptor.
                interceptor = new SessionManagementInterceptor();
            }
            /*
             * End
             */

            return interceptor;
        }

        /// <summary>
        /// Member used to synchronize the initialization of Session Management interceptor.
        /// </summary>
        private static readonly Object _interceptorCreationLock = new Object();
    }
}
