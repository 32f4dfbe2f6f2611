namespace BestHTTP
{
    /// <summary>
    /// Represents general transport descriptor in the form Protocol:WebSocketExtensions, where protocol must be in uppercase, extensions must be in lowercase.
    /// </summary>
    public enum SupportedProtocols
    {
        /// <summary>
        /// Unknown is 0, so an unset value reads as Unknown.
        /// </summary>
        Unknown, HTTP, WebSocket, ServerSentEvents
    }
}
