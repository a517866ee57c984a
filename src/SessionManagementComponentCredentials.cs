using System;
using TrackIt.Core.Credential;

namespace TrackIt.Core.SessionManagement.ClientSessionManagementImpl
{
    /// <summary>
    /// Class containing the component credentials used to instantiate
    /// the session management service DELEGATORS.
    /// Note: This class should not have any fields and should not have instance
    /// members, since the object will not be serialized over the wire.
    /// </summary>
    [Serializable]
    internal sealed class SessionManagementComponentCredentials : SecurityCredentials
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SessionManagementComponentCredentials"/> class.
        /// </summary>
        internal SessionManagementComponentCredentials()
            : base()
        {
            // These fixed values identify the session management component itself, not a user.
            PrincipalName = "SessionManagement";
            Token = "SessionManagement";
        }
    }
}
