using System;

using BestHTTP;
using BestHTTP.SignalR.Authentication;
using BestHTTP.SignalR.JsonEncoders;
using BestHTTP.SignalR.Messages;
using BestHTTP.SignalR.Transports;

namespace BestHTTP.SignalR
{
    /// <summary>
    /// Exposes the underlying Connection's protocol (client) and internal methods to the Transports.
    /// This is done to avoid accidental overwriting of user handler functions.
    /// </summary>
    public interface IConnection
    {
        /// <summary>
        /// Negotiation result got from the server.
        /// </summary>
        NegotiationData NegotiationResult { get; }

        /// <summary>
        /// Json implementation to use when decoding/encoding.
        /// </summary>
        IJsonEncoder JsonEncoder { get; set; }

        /// <summary>
        /// Called by the transports when they receive a message.
        /// </summary>
        void OnMessage(IServerMessage msg);

        // Internal IConnection wrapper functions to transports

        void TransportStarted();

        void TransportReconnected();

        void TransportAborted();

        /// <summary>
        /// Takes only a text reason; no exception object passes through this interface.
        /// </summary>
        void Error(string reason);

        /// <summary>
        /// Implements the protocol versions handling issues.
        /// </summary>
        Uri BuildUri(RequestTypes type);

        /// <summary>
        /// Implements the protocol versions handling issues.
        /// </summary>
        Uri BuildUri(RequestTypes type, TransportBase transport);

        /// <summary>
        /// Called by the transports before sending a request to the server.
        /// </summary>
        HTTPRequest PrepareRequest(HTTPRequest req, RequestTypes type);

        /// <summary>
        /// General response processing before passing to the transports.
        /// </summary>
        string ParseResponse(string responseStr);
    }
}
