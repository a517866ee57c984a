using System;
using System.Collections.Generic;
using System.Diagnostics;
using TrackIt.Core.ClientSession;
using TrackIt.Core.Configuration;
using TrackIt.Core.Credential;
using TrackIt.Core.Security;
using TrackIt.Framework.Component;
using TrackIt.Utility.Common;
using TrackIt.Utility.Common.Logging;

namespace TrackIt.Core.SessionManagement.ClientSessionManagementImpl
{
    /// <summary>
    /// Local delegator for ClientSessionManagementImpl component.
    /// </summary>
    /// <remarks>
    /// Do not add fields to this class. Add fields to ClientSessionManagementImpl if needed.
    /// </remarks>
    [System.Diagnostics.DebuggerNonUserCode]
    public sealed class SessionManagementLocal : SessionManagement
    {
        #region fields
        
        /// <summary>
        /// Wrapper's class name.
        /// </summary>
        /// <remarks>
        /// Do NOT apply [ThreadStatic].
        /// </remarks>
        ///
        private static String ImplementationClassName;
        /// <summary>
        /// This field contains the components deployment information.
        /// </summary>
        ///
        private static InstanceInformation InstanceInfo;
        /// <summary>
        /// ClientSessionManagementImpl instantiation strategy.
        /// </summary>
        ///
        private static IInstanceCreationStrategy CreationStrategy;
        /// <summary>
        /// Flag to indicate that Creation Strategy has been initialized.
        /// </summary>
        ///
        private static volatile Boolean IsCreationStrategyInitialized;
        //Dispose flag
        private bool _disposed;

        // Default security credentials
        private SecurityCredentials _credentials;

        // SessionManagement interceptor
        private SessionManagementInterceptor _interceptor;

        /// <summary>
        /// The observer is optional. Every service method checks it for null before each hook, and
        /// OnDispose clears it.
        /// </summary>
        private AbstractSessionManagementObserver _observer;
        #endregion

        #region impl_properties
        /// <summary>
        /// Implementation observer attached to local service call.
        /// </summary>
        public override AbstractSessionManagementObserver Observer
        {
            // This property is not synchronized. A swap during a call can make the Pre and Post
            // hooks run on different observers, or only one of them.
            get { return _observer; }
            set { _observer = value; }
        }
        #endregion

        #region instance_properties
        /// <summary>
        /// Property Host Name of session management service provider provides local instance. Not needed for local service component
        /// </summary>
        /// <value>A string that represents the Host Name of the session management service.</value>
        public override String Host
        {
            get
            {
                // A local instance always reports the current machine's name.
                return Environment.MachineName;
            }

            // The setter is ignored, so assigning a host has no effect on a local instance.
            set
            {
                // do nothing
            }
        }

        /// <summary>
        /// Property Port Number of session management service provider provides local instance. Not needed for local service component
        /// </summary>
        /// <value>A int that represents the Port number of the session management service.</value>
        public override Int32 Port 
        {
            get
            {
                // -1 marks that a local instance has no port.
                return -1;
            }

            // The setter is ignored, so Port always stays -1.
            set
            {
                // do nothing
            }
        }
        #endregion

        #region Component methods

        /// <summary>
        /// Method to get instance information of current object.
        /// </summary>
        /// <returns>Instance information object having instance details.</returns>
        /// <exception cref="SessionManagementException">This exception tells that client session management 
        /// component has found some error.</exception>
        public override InstanceInformation GetInstanceInformation()
        {
            // The information is built on first use and then shared by every instance through a
            // static field. ImplementationClassName is read at that moment and may still be null
            // if no instance has been initialized yet.
            if (InstanceInfo == null)
            {
                InstanceInfo = new InstanceInformation("N/A",
                                                       "SessionManagement",
                                                       "Component",
                                                       "N/A",
                                                       "localhost",
                                                       "N/A",
                                                       "N/A",
                                                       ImplementationClassName,
                                                       ComponentInstanceType.Local.ToString(),
                                                       ImplementationAssemblyVersion);
            }
            return InstanceInfo;
        }

        private String ImplementationAssemblyVersion
        {
            get
            {
                if (_implementationAssemblyVersion == null)
                {
                    // The version is read once per instance and cached, because the assembly
                    // version cannot change while the process runs.
                    _implementationAssemblyVersion = SystemUtility.GetAssemblyVersionAsString(this);
                }
                return _implementationAssemblyVersion;
            }
        }

        private String _implementationAssemblyVersion;
        
        #endregion

        #region Certified Methods

        /// <summary>
        /// Ensures that this object is disposed off when it goes out of scope.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "dispose")]
        ~SessionManagementLocal()
        {
            // The finalizer path goes through the same guarded Dispose. It therefore runs
            // OnDispose at most once, even if Dispose was already called explicitly.
            Dispose(false);
        }

        /// <summary>
        /// Creates and persists client session for technician based on
        /// login credentials provided.
        /// </summary>
        /// <param name="loginInformation">Login Informaion.</param>
        /// <exception cref="TrackIt.Core.SessionManagement.ISessionManagementException">
        /// If error occurs during creation and storage of session.
        /// </exception>
        public override IClientSession OpenSession(LoginInfo loginInformation)
        {
            // This default is returned only if no exception escapes, and then it has already been
            // replaced by the interceptor result.
            IClientSession ret = default(IClientSession);
            try
            {
                // TraceOut is reached only on success. A failing call logs TraceIn with no
                // matching TraceOut.
                Stopwatch sw = Log.TraceIn(ServiceLoggingCategory);
                if (Observer != null)
                {
                    // The Pre hook runs before the call. If it throws, the interceptor is never
                    // called, and the exception is wrapped like any other.
                    Observer.PreOpenSession(loginInformation);
                }
                // _interceptor is set by OnInit and cleared by OnDispose. Before init or after
                // dispose this line throws NullReferenceException, which then surfaces as a
                // SessionManagementException.
                ret = _interceptor.OpenSession(loginInformation);
                if (Observer != null)
                {
                    // The Post hook runs only when the interceptor call succeeded, so observers
                    // see no Post call for a failed operation.
                    Observer.PostOpenSession(loginInformation);
                }
                Log.TraceOut(ServiceLoggingCategory, sw);
            }
            catch (TrackIt.Framework.ErrorHandling.BaseException)
            {
                // Framework exceptions, including session-not-valid errors, are rethrown unchanged
                // so their type and error code reach the caller.
                throw;
            }
            catch (System.Exception e)
            {
                // Any other exception is wrapped, so callers only ever see framework exception
                // types from this wrapper.
                throw new SessionManagementException(e);
            }
            return ret;
        }

        /// <summary>
        /// Returns if the given session identifier is a valid client session
        /// in the client session store.
        /// </summary>
        /// <param name="identifier"></param>
        /// <returns>True if given session identifier is a valid client session;
        /// false, otherwise.</returns>
        /// <exception cref="TrackIt.Core.SessionManagement.ISessionManagementException">
        /// If unable to retrieve the client session from the client session store..
        /// </exception>
        public override bool IsValidSession(ClientSessionIdentifier identifier)
        {
            bool ret = default(bool);
            try
            {
                Stopwatch sw = Log.TraceIn(ServiceLoggingCategory);
                if (Observer != null)
                {
                    // The Pre, interceptor, Post and TraceOut order here is the same as in every
                    // other service method in this class.
                    Observer.PreIsValidSession(identifier);
                }
                ret = _interceptor.IsValidSession(identifier);
                if (Observer != null)
                {
                    Observer.PostIsValidSession(identifier);
                }
                Log.TraceOut(ServiceLoggingCategory, sw);
            }
            catch (TrackIt.Framework.ErrorHandling.BaseException)
            {
                // A framework exception raised by the observer or the interceptor passes through
                // without wrapping.
                throw;
            }
            catch (System.Exception e)
            {
                throw new SessionManagementException(e);
            }
            return ret;
        }

        /// <summary>
        /// Ensures if the given session identifier is a valid client session.
        /// </summary>
        /// <param name="identifier">ClientSessionIdentifier to validate.</param>
        /// <returns></returns>
        /// <exception cref="ISessionNotValidException">
        /// If the given ClientSessionIdentifier is not valid.
        /// </exception>
        /// <exception cref="ISessionManagementException">
        /// If there is an error in getting the client session of the ClientSessionIdentifier.
        /// </exception>
        public override void ValidateSession(ClientSessionIdentifier identifier)
        {
            try
            {
                Stopwatch sw = Log.TraceIn(ServiceLoggingCategory);
                if (Observer != null)
                {
                    // ValidateSession returns nothing, so an invalid session shows up only as an
                    // exception thrown from the interceptor.
                    Observer.PreValidateSession(identifier);
                }
                _interceptor.ValidateSession(identifier);
                if (Observer != null)
                {
                    Observer.PostValidateSession(identifier);
                }
                Log.TraceOut(ServiceLoggingCategory, sw);
            }
            catch (TrackIt.Framework.ErrorHandling.BaseException)
            {
                // Session-not-valid exceptions must stay unwrapped here, because callers
                // distinguish them by type.
                throw;
            }
            catch (System.Exception e)
            {
                throw new SessionManagementException(e);
            }
        }

        /// <summary>
        /// Updates session expire time for the given client session.
        /// </summary>
        /// <param name="clientSession">ClientSession idetifier to update for.</param>
        /// <returns>DateTime of update</returns>
        /// <exception cref="ISessionNotValidException">
        /// If client session is invalid.
        /// </exception>
        public override DateTime KeepSessionAlive(IClientSession clientSession)
        {
            DateTime ret = default(DateTime);
            try
            {
                Stopwatch sw = Log.TraceIn(ServiceLoggingCategory);
                if (Observer != null)
                {
                    // The observer sees the session before the expiry is extended and after, but
                    // never the returned time.
                    Observer.PreKeepSessionAlive(clientSession);
                }
                ret = _interceptor.KeepSessionAlive(clientSession);
                if (Observer != null)
                {
                    Observer.PostKeepSessionAlive(clientSession);
                }
                Log.TraceOut(ServiceLoggingCategory, sw);
            }
            catch (TrackIt.Framework.ErrorHandling.BaseException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                throw new SessionManagementException(e);
            }
            return ret;
        }

        /// <summary>
        /// Closes the client session by removing from
        /// store.
        /// </summary>
        /// <param name="clientSession">Client Session to close</param> 
        /// <exception cref="ISessionNotValidException">
        /// If client session is invalid.
        /// </exception>
        public override void CloseSession(IClientSession clientSession)
        {
            try
            {
                Stopwatch sw = Log.TraceIn(ServiceLoggingCategory);
                if (Observer != null)
                {
                    Observer.PreCloseSession(clientSession);
                }
                // If the observer throws in PreCloseSession, the session is not closed.
                _interceptor.CloseSession(clientSession);
                if (Observer != null)
                {
                    Observer.PostCloseSession(clientSession);
                }
                Log.TraceOut(ServiceLoggingCategory, sw);
            }
            catch (TrackIt.Framework.ErrorHandling.BaseException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                throw new SessionManagementException(e);
            }
        }

        /// <summary>
        /// Closes the client session by removing from
        /// store.
        /// </summary>
        /// <param name="administratorCredentials">
        /// Credentials for user requesting close. Credential must belong to an user with
        /// administrator privilege.
        /// </param>
        /// <param name="loginInformation">Login Credentials.</param>
        /// <exception cref="ISessionNotValidException">
        /// If client session is invalid.
        /// </exception>
        public override void CloseSession(SecurityCredentials administratorCredentials, LoginInfo loginInformation)
        {
            try
            {
                Stopwatch sw = Log.TraceIn(ServiceLoggingCategory);
                if (Observer != null)
                {
                    // Both the administrator credentials and the login info are passed to the
                    // observer unchanged.
                    Observer.PreCloseSession(administratorCredentials, loginInformation);
                }
                _interceptor.CloseSession(administratorCredentials, loginInformation);
                if (Observer != null)
                {
                    Observer.PostCloseSession(administratorCredentials, loginInformation);
                }
                Log.TraceOut(ServiceLoggingCategory, sw);
            }
            catch (TrackIt.Framework.ErrorHandling.BaseException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                throw new SessionManagementException(e);
            }
        }

        /// <summary>
        /// Closes the client session by removing from
        /// store.
        /// </summary>
        /// <param name="administratorCredentials">
        /// Credential for user requesting close. Credential must belong to an user with
        /// administrator privilege.
        /// </param>
        /// <param name="technicianId">
        /// The technician id for the client session to close.
        /// </param>
        public override void CloseSession(SecurityCredentials administratorCredentials, Int32 technicianId)
        {
            try
            {
                Stopwatch sw = Log.TraceIn(ServiceLoggingCategory);
                if (Observer != null)
                {
                    Observer.PreCloseSession(administratorCredentials, technicianId);
                }
                // The administrator check, if there is one, happens in the interceptor or the
                // implementation, not in this wrapper.
                _interceptor.CloseSession(administratorCredentials, technicianId);
                if (Observer != null)
                {
                    Observer.PostCloseSession(administratorCredentials, technicianId);
                }
                Log.TraceOut(ServiceLoggingCategory, sw);
            }
            catch (TrackIt.Framework.ErrorHandling.BaseException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                throw new SessionManagementException(e);
            }
        }

        /// <summary>
        /// Closes any existing client session for the technician.
        /// </summary>
        /// <param name="loginInformation">Login credentials.</param>
        /// <returns>Newly created session.</returns>
        public override IClientSession CloseExistingAndOpenNewSession(LoginInfo loginInformation)
        {
            IClientSession ret = default(IClientSession);
            try
            {
                Stopwatch sw = Log.TraceIn(ServiceLoggingCategory);
                if (Observer != null)
                {
                    // The observer sees one logical operation here, not a separate close followed
                    // by an open.
                    Observer.PreCloseExistingAndOpenNewSession(loginInformation);
                }
                ret = _interceptor.CloseExistingAndOpenNewSession(loginInformation);
                if (Observer != null)
                {
                    Observer.PostCloseExistingAndOpenNewSession(loginInformation);
                }
                Log.TraceOut(ServiceLoggingCategory, sw);
            }
            catch (TrackIt.Framework.ErrorHandling.BaseException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                throw new SessionManagementException(e);
            }
            return ret;
        }

        /// <summary>
        /// Closes the client sessions by removing from the store.
        /// </summary>
        /// <param name="credentials">
        /// Credentials for user requesting close. Credential must belong to an user with
        /// administrator privilege.
        /// </param>
        /// <param name="sessions">The collection of client sessions to close.</param>
        public override void CloseSessions(SecurityCredentials credentials, IEnumerable<IClientSession> sessions)
        {
            try
            {
                Stopwatch sw = Log.TraceIn(ServiceLoggingCategory);
                if (Observer != null)
                {
                    // The same sequence object goes to the observer and to the interceptor. A
                    // one-shot enumerable consumed by the observer reaches the interceptor already
                    // used up.
                    Observer.PreCloseSessions(credentials, sessions);
                }
                _interceptor.CloseSessions(credentials, sessions);
                if (Observer != null)
                {
                    Observer.PostCloseSessions(credentials, sessions);
                }
                Log.TraceOut(ServiceLoggingCategory, sw);
            }
            catch (TrackIt.Framework.ErrorHandling.BaseException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                throw new SessionManagementException(e);
            }
        }

        /// <summary>
        /// Closes the client sessions by removing from the store.
        /// </summary>
        /// <param name="administratorCredentials">
        /// Credential for user requesting close. Credential must belong to an user with
        /// administrator privilege.
        /// </param>
        /// <param name="technicianIds">
        /// The collection of technician ids for the client session to close.
        /// </param>
        public override void CloseSessions(SecurityCredentials administratorCredentials, IEnumerable<int> technicianIds)
        {
            try
            {
                Stopwatch sw = Log.TraceIn(ServiceLoggingCategory);
                if (Observer != null)
                {
                    // The ids sequence is shared by the observer and the interceptor, just as the
                    // sessions sequence is in the other overload.
                    Observer.PreCloseSessions(administratorCredentials, technicianIds);
                }
                _interceptor.CloseSessions(administratorCredentials, technicianIds);
                if (Observer != null)
                {
                    Observer.PostCloseSessions(administratorCredentials, technicianIds);
                }
                Log.TraceOut(ServiceLoggingCategory, sw);
            }
            catch (TrackIt.Framework.ErrorHandling.BaseException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                throw new SessionManagementException(e);
            }
        }

        /// <summary>
        /// Collects all the client sessions in the store and returns them.
        /// </summary>
        /// <param name="administratorCredentials">
        /// Credentials for user making this request. Credential must belong to an user with
        /// administrator privilege.
        /// </param>
        /// <returns>ArrayList of client sessions.</returns>
        public override ClientSessionCollection GetAllSessions(SecurityCredentials administratorCredentials)
        {
            ClientSessionCollection ret = default(ClientSessionCollection);
            try
            {
                Stopwatch sw = Log.TraceIn(ServiceLoggingCategory);
                if (Observer != null)
                {
                    Observer.PreGetAllSessions(administratorCredentials);
                }
                // The collection is returned as the interceptor built it. A null result is passed
                // on unchanged.
                ret = _interceptor.GetAllSessions(administratorCredentials);
                if (Observer != null)
                {
                    Observer.PostGetAllSessions(administratorCredentials);
                }
                Log.TraceOut(ServiceLoggingCategory, sw);
            }
            catch (TrackIt.Framework.ErrorHandling.BaseException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                throw new SessionManagementException(e);
            }
            return ret;
        }

        /// <summary>
        /// Returns the state of the given session (locked or unlocked)
        /// and who has the lock, if it is locked.
        /// </summary>
        /// <param name="technicianCredentials">
        /// Credentials for technician owning session to get information for.
        /// Credential must belong to an technician with technician privilege.
        /// </param>
        /// <returns>ClientSessionInfo for the technician's session.</returns>
        public override ClientSessionInfo GetClientSessionInfo(SecurityCredentials technicianCredentials)
        {
            ClientSessionInfo ret = default(ClientSessionInfo);
            try
            {
                Stopwatch sw = Log.TraceIn(ServiceLoggingCategory);
                if (Observer != null)
                {
                    Observer.PreGetClientSessionInfo(technicianCredentials);
                }
                ret = _interceptor.GetClientSessionInfo(technicianCredentials);
                if (Observer != null)
                {
                    Observer.PostGetClientSessionInfo(technicianCredentials);
                }
                Log.TraceOut(ServiceLoggingCategory, sw);
            }
            catch (TrackIt.Framework.ErrorHandling.BaseException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                throw new SessionManagementException(e);
            }
            return ret;
        }

        /// <summary>
        /// Identifies if the given technician is currently logged in.
        /// </summary>
        /// <param name="technicianId">
        /// Technician Session Id.
        /// </param>
        /// <returns>True, if there is a session; False, if not.</returns>
        public override bool IsTechnicianLoggedIn(int technicianId)
        {
            var ret = default(bool);
            try
            {
                var sw = Log.TraceIn(ServiceLoggingCategory);
                if (Observer != null)
                {
                    Observer.PreIsTechnicianLoggedIn(technicianId);
                }
                // Unlike most methods here, which take credentials or session objects, this check
                // needs only a technician id.
                ret = _interceptor.IsTechnicianLoggedIn(technicianId);
                if (Observer != null)
                {
                    Observer.PostIsTechnicianLoggedIn(technicianId);
                }
                Log.TraceOut(ServiceLoggingCategory, sw);
            }
            catch (TrackIt.Framework.ErrorHandling.BaseException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                throw new SessionManagementException(e);
            }
            return ret;
        }
        #endregion

        #region Component Methods Expected to be Implemented

        /// <summary>
        /// Dispose method. Releases unmanaged resources contained in the
        /// Connection.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1816:CallGCSuppressFinalizeCorrectly")]
        public override void Dispose()
        {
            // Dispose(true) runs the cleanup, and SuppressFinalize then stops the finalizer from
            // repeating it.
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }


        /// <summary>
        /// <para>Don't call this method. Operation<code>OnDispose</code> has been Deprecated.
        /// Component Manager will use this method until the Deprecated version is completely replaced.</para>
        /// <para>Method to dispose off a component. Component when disposed should
        /// not have any tasks or communication running in the background. Dispose method
        /// should try to release any resources which are held by the component.
        /// OnRelease and OnDispose are different in the sense, former is component delegator's
        /// method on the component object being wrapped and later is component object's method
        /// on itself.</para>
        /// </summary>
        /// <remarks>
        /// Component will be disposed by its own Delegator. No dispose method should be
        /// called for any component Delegator. A component can be released by the framework w/o
        /// getting disposed. This is due to the inprocess instantiation behavior by the framework.
        /// Even if the component is with a <see cref="InstanceCreationStrategyType.AlwaysCreate"/>
        /// instantiation strategy, framework will be holding on to the reference to the component
        /// object till the end of the process life.<br/>
        /// <br/>
        /// Note: <code>OnDispose</code> is not part of the Deprecation trial period for the component.
        /// It is still actively in use and will be supported in the future.
        /// </remarks>
        public override void OnDispose()
        {
            try
            {
                // The lock is static and shared by every instance, so disposing one wrapper blocks
                // other wrappers' initialization for the duration.
                lock (ObjectLock)
                {
                    if (_interceptor != null)
                    {
                        _interceptor.OnDispose();
                    }
                    // A successful dispose re-arms warning logging for the next failure.
                    _logOnDisposeError = true;
                }
            }
            catch (System.Exception e)
            {
                // The flag is static. After one failed dispose has been logged, later failures in
                // any instance stay silent until some dispose succeeds.
                if (_logOnDisposeError)
                {
                    Log.Warn(ServiceLoggingCategory, "Problems disposing Local Wrapper. Details: " + e.Message);
                    _logOnDisposeError = false;
                }
            }
            finally
            {
                // The interceptor and observer are cleared even when the dispose fails, so service
                // calls on this instance cannot succeed afterwards.
                _interceptor = null;
                Observer = null;
            }
        }

        /// <summary>
        /// <para><b>DEPRECATED: Framework will use this method until the deprecated version is completely replaced.</b></para>
        /// <para>Method to dispose off a component. Component when disposed should not have any tasks or
        /// communication running in the background. Dispose method should try to release any
        /// resources which are held by the component.</para>
        /// </summary>
        /// <remarks> Dispose may or may not have any impact based on
        /// <see cref="InstanceCreationStrategyType"/> used by <see cref="MangerComponentFactory"/>.
        /// </remarks>
        private void Dispose(bool disposeManagedResources)
        {
            // Process only if the object has not been disposed off yet.
            if (!_disposed)
            {
                // OnDispose is reached only through this flag check, which prevents a double
                // dispose through Dispose or the finalizer. A direct call to OnDispose bypasses
                // the flag.
                OnDispose();

                // Set a flag to inidicate that the object has been disposed off.
                _disposed = true;
            }
        }


        /// <summary>
        /// <para>Don't call this method. Operation<code>OnInit</code> has been Deprecated.
        /// Component Manager will use this method until the Deprecated version is completely replaced.</para>
        /// <para>Method to intialize the component. If any component initialization data is provided,
        /// this method will send the initialization data to intialize the component.</para>
        /// </summary>
        /// <param name="initData">Component initialization data.</param>
        /// <exception cref="SessionManagementException">if there is any error
        /// intializing the component using the initialization data.</exception>
        /// <remarks>
        /// Init may or may not have any impact based on <see cref="InstanceCreationStrategyType"/> 
        /// (or <b>InstanceCreationStrategy</b> component facility) used by <see cref="MangerComponentFactory"/>.
        /// If <b>InstanceCreationStrategy</b> = "AlwaysCreate", Init can secure only that
        /// instance w/o the need for an explicit Delegator, but Wrappres still won't be
        /// able to use this new instance because it wouldn't know that the instance has
        /// been recreated.
        /// If <b>InstanceCreationStrategy</b> = "Singleton"/"SecuredSingleton"/"Localized"/"InProcess", Init 
        /// will instruct Wrapper to use the new Intialized singleton.
        /// </remarks>
        public override void OnInit(object initData)
        {
            // The cast throws InvalidCastException outside the try block, so a wrong initData type
            // escapes unwrapped. A null initData is accepted and stored as null credentials.
            _credentials = (SecurityCredentials) initData;
            try
            {
                // Any non-framework failure during interceptor setup is reported as a component
                // initialization error.
                InitializeInterceptorInstance();
            }
            catch (TrackIt.Framework.ErrorHandling.BaseException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                throw new SessionManagementException(e,
                                                     TrackIt.Framework.ErrorHandling.ErrorCode.ComponentInitializationError,
                                                     "SessionManagementLocal");
            }
        }

        /// <summary>
        /// <para><b>DEPRECATED: Framework will use this method until the deprecated version is completely replaced.</b></para>
        /// <para>Method to reinitialize the component. Reinit may or may not have any impact
        /// based on <see cref="InstanceCreationStrategyType"/> used by <see cref="MangerComponentFactory"/></para>
        /// <para>The component is reinitialized due to one the reasons:</para>
        /// <ul>
        /// <li>Deployment configuarion has changed</li>
        /// <li>User has changed and component initialization differs based
        /// on user logged in</li>
        /// </ul>
        /// </summary>
        /// <remarks>
        /// Reinit may or may not have any impact based on <see cref="InstanceCreationStrategyType"/> 
        /// (or <b>InstanceCreationStrategy</b> component facility) used by <see cref="MangerComponentFactory"/>.
        /// If <b>InstanceCreationStrategy</b> = "AlwaysCreate", Reinit can secure only that
        /// instance w/o the need for an explicit Delegator, but Wrappres still won't be
        /// able to use this new instance because it wouldn't know that the instance has
        /// been recreated.
        /// If <b>InstanceCreationStrategy</b> = "Singleton"/"SecuredSingleton"/"Localized"/"InProcess", Reinit 
        /// will instruct Wrapper to use the new re-initiazed singleton.
        /// </remarks>
        /// <param name="initData">New intialization data to open new session with.</param>
        public override void OnReinit(object initData)
        {
            // Reinit has an effect only once the strategy is initialized and it is the Singleton
            // strategy. For any other strategy the call does nothing.
            if (IsCreationStrategyInitialized && CreationStrategy is SingletonInstanceCreationStrategy)
            {
                lock (ObjectLock)
                {
                    // The shared singleton is fetched again under the lock, so it is reinitialized
                    // once for all wrappers.
                    var impl = (ClientSessionManagementImpl) CreationStrategy.GetInstance(ImplementationClassName);
                    // The singleton is reinitialized with the new initialization data.
                    impl.OnReinit(initData);
                }
            }
        }

        /// <summary>
        /// Initializes interceptor instance based on the credentials provided.
        /// Different credentials based on login of concerned user.
        /// </summary>
        private void InitializeInterceptorInstance()
        {
            // Get the implementation class instance.
            // This is done based on the creation strategy.
            ClientSessionManagementImpl impl = GetImplementationInstance();

            // Get secure delegator for the implementation.
            var secureDelegator = new SessionManagementSecure(impl);

            // Get interceptor and initialize it.
            _interceptor = InterceptorHelper.GetInterceptorInstance();
            // The interceptor must be initialized with the credentials before the secure delegator
            // is attached to it.
            _interceptor.OnInit(_credentials);

            // Enable wrapper to communicate with the implementation
            // using security delegator.
            _interceptor.SecureDelegator = secureDelegator;
        }
        
        /// <summary>
        /// Gets implementation instance to be delegated this wrapper's calls to.
        /// </summary>
        /// <returns>Implementation instance based on the creation strategy.</returns>
        private ClientSessionManagementImpl GetImplementationInstance()
        {
            // impl stays null unless this call is the one that initializes the Singleton strategy.
            // In every other case it is fetched below.
            ClientSessionManagementImpl impl = null;
            // The configured strategy, stamped on the implementation by every call.
            InstanceCreationStrategyType creationStrategyType = ConfigurationManager.DeploymentSpec.InstanceCreationStrategy;

            // This is double-checked locking on a static flag, so the configuration is read and
            // the strategy created once per application domain.
            if (!IsCreationStrategyInitialized)
            {
                // We want the creation strategy to be initialized only once per appdomain
                // (for singleton and localized strategy).
                lock (ObjectLock)
                {
                    // The check is repeated under the lock because another thread may have
                    // finished initialization while this one waited.
                    if (!IsCreationStrategyInitialized)
                    {
                        ImplementationClassName = ConfigurationManager.DeploymentSpec.ImplementationClass;

                        TrackIt.Core.Configuration.ConfigurationSection componentSection =
                            RampComponentConfiguration.GetComponentFrameworkConfigurationSection();
                        // The parameter key is the strategy type name followed by
                        // "InstanceCreationStrategy", for example "Singleton" gives
                        // "SingletonInstanceCreationStrategy". Its Class attribute holds the type
                        // name.
                        String creationStrategyClass = componentSection.GetParameter(creationStrategyType +
                                                                                     "InstanceCreationStrategy").
                            GetAttribute("Class").Value;

                        // Type.GetType returns null for a name it cannot resolve.
                        // Activator.CreateInstance then throws ArgumentNullException, which OnInit
                        // wraps as an initialization error.
                        Type creationStrategyClassType = Type.GetType(creationStrategyClass);
                        CreationStrategy = (IInstanceCreationStrategy) Activator.CreateInstance(creationStrategyClassType);

                        Log.Debug(ServiceLoggingCategory,
                                  "Using " + CreationStrategy + " to obtain instance of " +
                                  "ClientSessionManagementImpl");
                    }
                    // If there is no creation strategy, than there is no need to continue further
                    if (CreationStrategy == null)
                    {
                        // The initialized flag is still false when this throws, so the next call
                        // tries the whole setup again.
                        throw new SessionManagementException(TrackIt.Framework.ErrorHandling.ErrorCode.ComponentInitializationError,
                                                             "SessionManagement Strategy");
                    }
                    // For Singleton, the shared instance is initialized here exactly once, under
                    // the lock, by the first wrapper.
                    if (CreationStrategy is SingletonInstanceCreationStrategy)
                    {
                        impl = (ClientSessionManagementImpl) CreationStrategy.GetInstance(ImplementationClassName);
                        // This uses the credentials of whichever wrapper initializes first. Later
                        // wrappers share an instance initialized with those credentials.
                        impl.OnInit(_credentials);
                    }
                    // The flag is set last, so other threads never see the strategy as initialized
                    // before CreationStrategy is assigned.
                    IsCreationStrategyInitialized = true;
                }
            }
            /*
             * Beginning of Singleton private instance retrieval.
             */
            if (impl == null)
            {
                // This runs outside the lock. For Singleton it returns the instance initialized
                // earlier, and for AlwaysCreate it returns a fresh one.
                impl = (ClientSessionManagementImpl) CreationStrategy.GetInstance(ImplementationClassName);
                if (CreationStrategy is AlwaysCreateInstanceCreationStrategy)
                {
                    // Only AlwaysCreate instances are initialized per wrapper, because every one
                    // of them is new.
                    impl.OnInit(_credentials);
                }
            }
            /*
             * End of Singleton private instance retrieval.
             */

            // Initialize cached creation strategy on the implementation instance.
            // Needed at least by the Dispose method.
            impl.CreationStrategyType = creationStrategyType;

            // The secure delegator's Dispose reads CreationStrategyType from this instance to
            // decide whether to call OnDispose.
            return impl;
        }

        /// <summary>
        /// <para>Don't call this method. Operation<code>OnRegister</code> has been Deprecated.
        /// Component Manager will use this method until the Deprecated version is completely replaced.</para>
        /// <para>Method to register the component.</para>
        /// </summary>
        /// <exception cref="FrameworkRegisterException">if there is any error registering the
        /// component with the framework.</exception>
        /// <remarks>
        /// Method registers the component as a server component. The service provider
        /// component uses the services of the other components and is responsible for managing
        /// them. Hence Register and Widthdraw methods have to be always implemented for service
        /// provider components.
        /// </remarks>
        public override void OnRegister()
        {
            try
            {
                lock (ObjectLock)
                {
                    // This throws NullReferenceException, which is then wrapped, if OnInit was
                    // never called or OnDispose has already cleared the interceptor.
                    _interceptor.OnRegister();
                }
            }
            catch (TrackIt.Framework.ErrorHandling.BaseException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                throw new SessionManagementException(e);
            }
        }

        /// <summary>
        ///<para>Releasing component instances physically or only logically and releasing internal handles to avoid
        /// circular references. Recommended code pattern for implementation:</para>
        /// <para>public override void OnRelease()</para>
        /// <para>{</para>
        /// <para> if(handleTo_xxx_component != null){</para>
        /// <para> handleTo_xxx_component.OnRelease();</para>
        /// <para> handleTo_xxx_component = null;</para>
        /// <para> Trace stack migth be good here, too.</para>
        /// <para> }</para>
        /// <para> Repair internal data structures messed up by circular references.</para>
        /// <para> Bad idea: All release methods may call OnDispose() methods to reduce instance burden.</para>
        /// <para> However, the nasty problem is that components with AlwaysCreate strategy could be</para>
        /// <para> intialized multiple times which would cause troubles with OnDispose() and OnRegister()</para>
        /// <para> (dispose &lt; - &gt; register).</para>
        /// <para> You may want to define a flag to indicate Release is done.</para>
        /// </summary>
        public override void OnRelease()
        {
            try
            {
                lock (ObjectLock)
                {
                    if (_interceptor != null)
                    {
                        _interceptor.OnRelease();
                    }
                    // A successful release re-arms warning logging for the next release failure.
                    _logOnReleaseError = true;
                }
            }
            catch (System.Exception e)
            {
                // The flag is static and shared, so only the first of several consecutive release
                // failures is logged.
                if (_logOnReleaseError)
                {
                    Log.Warn(ServiceLoggingCategory, "Problems releasing Local Wrapper. Details: " + e.Message);
                    _logOnReleaseError = false;
                }
            }
        }

        #endregion
        
        /// <summary>
        /// Stores the instance used to synchronize the initialization of SessionManagement. 
        /// </summary>
        private static readonly Object ObjectLock = new Object();
        /// <summary>
        /// These flags are shared by every instance and are written both inside and outside
        /// ObjectLock.
        /// </summary>
        private static bool _logOnDisposeError = true;
        private static bool _logOnReleaseError = true;
    }
}
