namespace TrackIt.Core.SessionManagement
{
    /// <summary>
    /// Error codes of the session management component, from 1000.
    /// </summary>
    public enum SessionManagementErrorCode
    {
        /// <summary>The login is unknown or its password is wrong.</summary>
        InvalidLoginInformation = 1000,

        /// <summary>The licence is a demonstration licence that has expired.</summary>
        DemoExpired,

        /// <summary>All concurrent technician licences are in use.</summary>
        ExceededConcurrentLicenses,

        /// <summary>More technicians hold a named licence than the licence allows.</summary>
        ExceededNamedLicenses,

        /// <summary>As ExceededNamedLicenses, for an administrator, who is let in.</summary>
        ExceededNamedLicensesByAdmin,

        /// <summary>The technician holds no licence.</summary>
        NotLicensed,

        /// <summary>The licence allows no self-service users.</summary>
        NoWebUserLicenses,

        /// <summary>More self-service users are licensed than the licence allows.</summary>
        ExceededWebUserLicenses,

        /// <summary>The user may not use self-service.</summary>
        InvalidSelfServiceCredentials,

        /// <summary>The credentials are not an administrator's.</summary>
        InvalidAdministratorCredentials,

        /// <summary>A technician id is not a valid id.</summary>
        InvalidTechnicianIdentifier,

        /// <summary>No technician has the id.</summary>
        TechnicianNotFound,

        /// <summary>No session information is kept for the credentials.</summary>
        SessionInformationNotFound,

        /// <summary>The session is not open.</summary>
        InvalidClientSession,

        /// <summary>A session is already open for the login.</summary>
        ClientSessionAlreadyOpened
    }
}
