namespace BestHTTP.ServerSentEvents
{
    /// <summary>
    /// State of the communication.
    /// </summary>
    public enum States
    {
        /// <summary>
        /// Initial is 0, the default value, and precedes Connecting.
        /// </summary>
        Initial,
        /// <summary>
        /// GET Request sent and waiting for a response.
        /// </summary>
        Connecting,
        /// <summary>
        /// Messages can be transferred.
        /// </summary>
        Open,
        /// <summary>
        /// In a Retry After state. Next reconnection attempt will be made after a given delay.
        /// </summary>
        Retrying,
        /// <summary>
        /// Between two near closed event. Waiting for processing the remaining fragments.
        /// </summary>
        Closing,
        /// <summary>
        /// Connection is closed. All remaining data are processed.
        /// </summary>
        Closed
    }
}
