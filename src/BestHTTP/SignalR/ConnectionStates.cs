namespace BestHTTP.SignalR
{
    /// <summary>
    /// Enumerates the possible states of a Connection.
    /// </summary>
    public enum ConnectionStates
    {
        /// <summary>
        /// Initial is 0, so a default value reads as Initial.
        /// </summary>
        Initial,
        Authenticating,
        Negotiating,
        Connecting,
        Connected,
        Reconnecting,
        Closed
    }
}
