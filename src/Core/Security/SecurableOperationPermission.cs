namespace TrackIt.Core.Security
{
    /// <summary>
    /// What may be done with a securable operation.
    /// </summary>
    public enum SecurableOperationPermission
    {
        /// <summary>Perform it.</summary>
        Execute
    }
}
