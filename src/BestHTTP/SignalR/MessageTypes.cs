using System;

namespace BestHTTP.SignalR
{
    /// <summary>
    /// Enumerates identifiers used in the protocol.
    /// </summary>
    public enum MessageTypes
    {
        /// <summary>
        /// Values are explicit, so each member's number stays fixed if the list is reordered.
        /// </summary>
        KeepAlive = 0,
        Data = 1,
        Multiple = 2,
        Result = 3,
        Failure = 4,
        MethodCall = 5,
        Progress = 6
    }
}
