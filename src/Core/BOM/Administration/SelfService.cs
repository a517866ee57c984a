namespace TrackIt.Core.BOM.Administration
{
    /// <summary>
    /// A user's self-service rights.
    /// </summary>
    public class SelfService
    {
        /// <summary>Gets or sets whether the user holds a self-service licence.</summary>
        public bool IsLicensed { get; set; }

        /// <summary>Gets or sets how the user is authorized.</summary>
        public AuthorizationInfo AuthorizationInfo { get; set; } = new AuthorizationInfo();
    }
}
