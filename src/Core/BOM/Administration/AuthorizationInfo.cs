namespace TrackIt.Core.BOM.Administration
{
    /// <summary>
    /// How a user is authorized.
    /// </summary>
    public class AuthorizationInfo
    {
        /// <summary>Gets or sets the user's Internal login.</summary>
        public InternalAuthorization Internal { get; set; } = new InternalAuthorization();
    }
}
