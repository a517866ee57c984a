namespace TrackIt.Core.DataAccess
{
    /// <summary>
    /// Error codes of the data access, from 4000.
    /// </summary>
    public enum DataAccessErrorCode
    {
        /// <summary>No stored object matches.</summary>
        ObjectNotFound = 4000,

        /// <summary>More than one stored object matches where one was expected.</summary>
        MultipleObjectsFound
    }
}
