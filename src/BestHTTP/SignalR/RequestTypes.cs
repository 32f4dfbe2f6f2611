namespace BestHTTP.SignalR
{
    /// <summary>
    /// Types of the requests sent to the server.
    /// </summary>
    public enum RequestTypes
    {
        /// <summary>
        /// Numbered from 0 in declaration order, so new members go at the end to keep existing
        /// numbers.
        /// </summary>
        Negotiate,
        Connect,
        Start,
        Poll,
        Send,
        Reconnect,
        Abort,
        Ping
    }
}
