namespace TrackIt.Core.ClientSession
{
    /// <summary>
    /// Whose session it is.
    /// </summary>
    public enum SessionType
    {
        /// <summary>A technician's.</summary>
        Technician,

        /// <summary>A self-service user's.</summary>
        User,

        /// <summary>An administrator's.</summary>
        Administrator,

        /// <summary>A session let in over the named licence count by an administrator.</summary>
        ActivatedOffLine
    }
}
