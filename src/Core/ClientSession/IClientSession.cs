namespace TrackIt.Core.ClientSession
{
    /// <summary>
    /// A client's session.
    /// </summary>
    public interface IClientSession
    {
        /// <summary>
        /// Gets the identifier of the session.
        /// </summary>
        ClientSessionIdentifier Identifier { get; }
    }
}
