namespace BestHTTP
{
    /// <summary>
    /// Escapsulates a general interface for different transport implementations.
    /// </summary>
    public interface IProtocol
    {
        /// <summary>
        /// True, if Close was called on this transport, or the transport is closed due to an internal error.
        /// </summary>
        bool IsClosed { get; }

        /// <summary>
        /// This function will be called periodically to handle internal events.
        /// </summary>
        void HandleEvents();
    }
}
