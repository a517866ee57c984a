using System;
using System.Collections.Generic;
using TrackIt.Core.ClientSession;
using TrackIt.Core.Credential;
using TrackIt.Core.Security;
using TrackIt.Framework.Component;

namespace TrackIt.Core.SessionManagement.ClientSessionManagementImpl
{
    /// <summary>
    /// Secure delegator for ClientSessionManagementImpl component.
    /// </summary>
    /// <remarks>
    /// Do not add fields to this class. Add fields to ClientSessionManagementImpl if needed.
    /// </remarks>
    [System.Diagnostics.DebuggerNonUserCode]
    internal sealed class SessionManagementSecure : ISessionManagementSecureDelegator, IDisposable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SessionManagementSecure"/> class with the specified parameter impl.
        /// </summary>
        /// <param name="impl">ClientSessionManagementImpl instance to be used.</param>
        internal SessionManagementSecure(ClientSessionManagementImpl impl)
        {
            // The delegator keeps this reference until Dispose clears it. After that, every
            // forwarding method would throw NullReferenceException, while the lifecycle methods
            // check for null and do nothing.
            this.impl = impl;
        }

        #region ISessionManagementSecureDelegator Members

        /// <summary>
        /// Creates and persists client session for technician based on
        /// login credentials provided.
        /// </summary>
        /// <param name="loginInformation">Login Informaion.</param>
        /// <exception cref="TrackIt.Core.SessionManagement.ISessionManagementException">
        /// If error occurs during creation and storage of session.
        /// </exception>
        [System.Diagnostics.DebuggerNonUserCode]
        public IClientSession OpenSession(LoginInfo loginInformation)
        {
            // This forwards straight to the implementation. Any observer hooks, tracing and
            // exception wrapping happen in the local wrapper that holds this delegator, not here.
            return impl.OpenSession(loginInformation);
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
        [System.Diagnostics.DebuggerNonUserCode]
        public bool IsValidSession(ClientSessionIdentifier identifier)
        {
            // A false result means the session is not valid. It is not an error, so the caller has
            // to branch on it rather than expect an exception.
            return impl.IsValidSession(identifier);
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
        [System.Diagnostics.DebuggerNonUserCode]
        public void ValidateSession(ClientSessionIdentifier identifier)
        {
            // This returns nothing. An invalid session is reported only by an exception from the
            // implementation.
            impl.ValidateSession(identifier);
        }
        /// <summary>
        /// Updates session expire time for the given client session.
        /// </summary>
        /// <param name="clientSession">ClientSession idetifier to update for.</param>
        /// <returns>DateTime of update</returns>
        /// <exception cref="ISessionNotValidException">
        /// If client session is invalid.
        /// </exception>
        [System.Diagnostics.DebuggerNonUserCode]
        public DateTime KeepSessionAlive(IClientSession clientSession)
        {
            // The returned time comes from the implementation. This delegator neither changes nor
            // checks it.
            return impl.KeepSessionAlive(clientSession);
        }
        /// <summary>
        /// Closes the client session by removing from
        /// store.
        /// </summary>
        /// <param name="clientSession">Client Session to close</param> 
        /// <exception cref="ISessionNotValidException">
        /// If client session is invalid.
        /// </exception>
        [System.Diagnostics.DebuggerNonUserCode]
        public void CloseSession(IClientSession clientSession)
        {
            // This is the single-session overload. It takes no credentials, unlike the
            // administrator overloads that follow.
            impl.CloseSession(clientSession);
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
        [System.Diagnostics.DebuggerNonUserCode]
        public void CloseSession(SecurityCredentials administratorCredentials, LoginInfo loginInformation)
        {
            impl.CloseSession(administratorCredentials, loginInformation);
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
        [System.Diagnostics.DebuggerNonUserCode]
        public void CloseSession(SecurityCredentials administratorCredentials, Int32 technicianId)
        {
            impl.CloseSession(administratorCredentials, technicianId);
        }
        /// <summary>
        /// Closes any existing client session for the technician.
        /// </summary>
        /// <param name="loginInformation">Login credentials.</param>
        /// <returns>Newly created session.</returns>
        [System.Diagnostics.DebuggerNonUserCode]
        public IClientSession CloseExistingAndOpenNewSession(LoginInfo loginInformation)
        {
            // The close and the open both happen inside the implementation, so this delegator adds
            // no ordering or atomicity of its own.
            return impl.CloseExistingAndOpenNewSession(loginInformation);
        }
        /// <summary>
        /// Closes the client sessions by removing from the store.
        /// </summary>
        /// <param name="credentials">
        /// Credentials for user requesting close.
        /// </param>
        /// <param name="sessions">The collection of client sessions to close.</param>
        [System.Diagnostics.DebuggerNonUserCode]
        public void CloseSessions(SecurityCredentials credentials, IEnumerable<IClientSession> sessions)
        {
            // The sequence is passed on without being enumerated here. A lazy sequence is
            // therefore enumerated only by the implementation.
            impl.CloseSessions(credentials, sessions);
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
        [System.Diagnostics.DebuggerNonUserCode]
        public void CloseSessions(SecurityCredentials administratorCredentials, IEnumerable<Int32> technicianIds)
        {
            // Technician ids are passed through unchanged. Duplicate or empty sequences are left
            // for the implementation to handle.
            impl.CloseSessions(administratorCredentials, technicianIds);
        }
        /// <summary>
        /// Collects all the client sessions in the store and returns them.
        /// </summary>
        /// <param name="administratorCredentials">
        /// Credentials for user making this request. Credential must belong to an user with
        /// administrator privilege.
        /// </param>
        /// <returns>ArrayList of client sessions.</returns>
        [System.Diagnostics.DebuggerNonUserCode]
        public ClientSessionCollection GetAllSessions(SecurityCredentials administratorCredentials)
        {
            // The collection is returned exactly as the implementation built it.
            return impl.GetAllSessions(administratorCredentials);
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
        [System.Diagnostics.DebuggerNonUserCode]
        public ClientSessionInfo GetClientSessionInfo(SecurityCredentials technicianCredentials)
        {
            // This is the session info for the technician named by the credentials, not by an id.
            return impl.GetClientSessionInfo(technicianCredentials);
        }

        /// <summary>
        /// Identifies if the given technician is currently logged in.
        /// </summary>
        /// <param name="technicianId">
        /// Technician Session Id.
        /// </param>
        /// <returns>True, if there is a session; False, if not.</returns>
        [System.Diagnostics.DebuggerNonUserCode]
        public bool IsTechnicianLoggedIn(int technicianId)
        {
            // This is a plain pass-through. Any lookup by technician id happens in the
            // implementation.
            return impl.IsTechnicianLoggedIn(technicianId);
        }
        
        #endregion

        #region IComponent Members

        /// <summary>
        /// <para>Don't call this method. Operation<code>GetInstanceInformation</code> has been Deprecated.
        /// Component Manager will use this method until the Deprecated version is completely replaced.</para>
        /// <para>This method returns the deployment information of the component. Deployment information
        /// includes component name, versions, assembly name etc.</para>
        /// </summary>
        /// <remarks>
        /// Method is used by Service Provider for certifying and logging usage 
        /// data for licensing and registration purpose.
        /// </remarks>
        /// <returns>Instance information for the component.</returns>
        public InstanceInformation GetInstanceInformation()
        {
            // Instance information comes from the implementation, not from this delegator.
            return impl.GetInstanceInformation();
        }

        /// <summary>
        /// Method called to dispose a component instance. Component when disposed should
        /// not have any tasks or communication running in the background. 
        /// </summary>
        /// <remarks>
        /// Component will be disposed by its own Wrapper. No dispose method should be
        /// called for any component delegator. Framework will use
        /// <see cref="InstanceCreationStrategyType.AlwaysCreate"/>,
        /// <see cref="InstanceCreationStrategyType.Singleton"/>, and
        /// <see cref="InstanceCreationStrategyType.Localized"/> strategies detailed 
        /// in the documentation of <code>InstanceCreationStrategyType</code> enumeration.
        /// Based on these strategies (other then <see cref="InstanceCreationStrategyType.AlwaysCreate"/>)
        /// may or may not have any impact of this method. Dispose method should
        /// try to release any resources which are held by the instance.<br/>
        /// </remarks>
        public void Dispose()
        {
            // This guard makes Dispose safe to call again. The second call finds impl already null
            // and does nothing.
            if (impl != null)
            {
                // Only AlwaysCreate instances belong to this delegator alone. Shared Singleton or
                // Localized instances are left running, because other wrappers may still use them.
                if (impl.CreationStrategyType == InstanceCreationStrategyType.AlwaysCreate)
                {
                    impl.OnDispose();
                }
                // The reference is dropped whatever the strategy, so this delegator cannot be used
                // after Dispose.
                impl = null;
            }
        }

        /// <summary>
        /// <para>Don't call this method. Operation<code>OnInit</code> has been Deprecated.
        /// Component Manager will use this method until the Deprecated version is completely replaced.</para>
        /// <para>Method to intialize the component. If any component initialization data is provided,
        /// this method will send the initialization data to intialize the component.</para>
        /// </summary>
        /// <param name="initData">Component initialization data. Refer the documentation
        /// of the corresponding component for detail information.</param>
        /// <exception cref="ComponentInitializationException">This exception
        /// will be thrown if there is error intializing the component using the
        /// initialization data.</exception>
        public void OnInit(Object initData)
        {
        }

        /// <summary>
        /// Method to reinitialize the component. 
        /// Reinit may or may not have any impact based on <see cref="InstanceCreationStrategyType"/> 
        /// (or <b>InstanceCreationStrategy</b> component facility) used.
        /// If <b>InstanceCreationStrategy</b> = "AlwaysCreate", Reinit can secure only that
        /// instance w/o the need for an explicit Delegator, but Wrappres still won't be
        /// able to use this new instance because it wouldn't know that the instance has
        /// been recreated.
        /// If <b>InstanceCreationStrategy</b> = "Singleton"/"Localized"/"InProcess", Reinit 
        /// will instruct Wrapper to use the new re-initiazed singleton.
        /// 
        /// The component is reinitialized due to one the reasons:
        /// <ul>
        /// <li>Deployment configuarion has changed.</li>
        /// <li>User has changed and component initialization differs based
        /// on user logged in.</li>
        /// </ul>
        /// </summary>
        /// <param name="initData">New initialization data to open new session with.</param>
        /// <exception cref="ComponentInitializationException">This exception
        /// will be thrown if there is an error reinitializing the component using the
        /// initialization data.</exception>
        public void OnReinit(Object initData)
        {
            // After Dispose, reinitialization is silently skipped instead of throwing.
            if (impl != null)
            {
                impl.OnReinit(initData);
            }
        }

        /// <summary>
        /// Method called to register the component and make it available for use by the
        /// framework. A service provider component requires registeration to be consumed
        /// by the framework. A service consumer component or remote service provider 
        /// component doesn't require registeration since it relies on explicit references
        /// to the service providers.
        /// </summary>
        /// <exception cref="FrameworkRegisterException">This exception will be 
        /// thrown if there is any error registering the component with the
        /// framework.</exception>
        public void OnRegister()
        {
            // Registration is skipped once the delegator has been disposed.
            if (impl != null)
            {
                impl.OnRegister();
            }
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
        public void OnDispose()
        {
            // OnDispose and Dispose share one path, so the strategy check above applies to both.
            Dispose();
        }

        /// <summary>
        /// <para>Don't call this method. Operation<code>OnRelease</code> has been Deprecated.
        /// Component Manager will use this method until the Deprecated version is completely replaced.</para>
        /// Different for release and dispose is, Release will be called first on all the component
        /// which are inter-connected. Different TrackIt objects which could have references to
        /// SessionManagement Delegators will be interconnected. After releasing all these connected
        /// components, Dispose is called on them. Release methods should just be used to release handles
        /// on other objects and clean up any behaviors or states. Allocated memory or memory resources
        /// should be cleaned up later during the Dispose call on the component.<br/>
        /// <br/>
        /// Note: <code>OnRelease</code> is not part of the Deprecation trial period for the component.
        /// It is still actively in use and will be supported in the future.
        /// </summary>
        public void OnRelease()
        {
            // Release is passed on only while an implementation is still attached.
            if (impl != null)
            {
                impl.OnRelease();
            }
        }

        /// <summary>
        /// Stores the ClientSessionManagementImpl instance.
        /// </summary>
        private ClientSessionManagementImpl impl;

        #endregion
    }
}
