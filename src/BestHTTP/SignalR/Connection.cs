/*
 * Callback signatures for a SignalR connection: connected, error with a reason, closed, messages
 * that are not hub messages passed as plain objects, changes between two ConnectionStates, and a
 * hook that receives an HTTP request together with its RequestTypes kind.
 */
using BestHTTP;
using BestHTTP.Extensions;
using BestHTTP.Logger;
using BestHTTP.SignalR.Authentication;
using BestHTTP.SignalR.JsonEncoders;
using BestHTTP.SignalR.Messages;
using BestHTTP.SignalR.Transports;

using System;

#pragma warning disable

namespace BestHTTP.SignalR
{
    #region Delegate Declerations

    public delegate void OnConnectedDelegate(Connection connection);
    public delegate void OnErrorDelegate(Connection connection, string error);
    public delegate void OnClosedDelegate(Connection connection);
    public delegate void OnNonHubMessageDelegate(Connection connection, object data);
    public delegate void OnStateChanged(Connection connection, ConnectionStates oldState, ConnectionStates newState);
    public delegate void OnPrepareRequestDelegate(Connection connection, BestHTTP.HTTPRequest req, RequestTypes type);

    #endregion
}
