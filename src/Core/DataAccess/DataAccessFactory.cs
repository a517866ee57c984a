namespace TrackIt.Core.DataAccess
{
    /// <summary>
    /// Creates the data access service.
    /// </summary>
    public static class DataAccessFactory
    {
        /// <summary>
        /// Gets a new data access service.
        /// </summary>
        public static DataAccess GetInstance()
        {
            return new DataAccess();
        }
    }
}
