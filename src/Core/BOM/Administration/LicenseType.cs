namespace TrackIt.Core.BOM.Administration
{
    /// <summary>
    /// The licence a technician holds.
    /// </summary>
    public class LicenseType
    {
        /// <summary>Gets or sets the kind of licence.</summary>
        public LicenseTypeValue Value { get; set; }
    }
}
