namespace TrackIt.Core.Credential
{
    /// <summary>
    /// Who logs in.
    /// </summary>
    public enum LoginType
    {
        /// <summary>A technician.</summary>
        Technician,

        /// <summary>A self-service user.</summary>
        User,

        /// <summary>A technician with administrator rights, logging in to administer.</summary>
        Administrator
    }
}
