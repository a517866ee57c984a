namespace TrackIt.Core.BOM.Administration
{
    /// <summary>
    /// The kinds of technician licence.
    /// </summary>
    public enum LicenseTypeValue
    {
        /// <summary>No licence.</summary>
        None,

        /// <summary>A named licence.</summary>
        Full,

        /// <summary>A concurrent licence.</summary>
        Concurrent
    }
}
