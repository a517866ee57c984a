namespace TrackIt.Core.BOM.Administration
{
    /// <summary>
    /// A user's Internal login.
    /// </summary>
    public class InternalAuthorization
    {
        /// <summary>Gets or sets the password.</summary>
        public string Password { get; set; }
    }
}
