namespace TrackIt.Core.DataAccess
{
    /// <summary>
    /// How a database session reaches the database.
    /// </summary>
    public enum ConnectionType
    {
        /// <summary>Straight to the database.</summary>
        Direct
    }
}
