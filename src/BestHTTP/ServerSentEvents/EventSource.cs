/*
 * Callback signatures for a server-sent events source: state changes with old and new States,
 * retry decisions returning a bool, received messages and events, errors with text, and plain
 * notifications.
 */
using BestHTTP.Decompression.Zlib;
using BestHTTP.Extensions;
using BestHTTP.Logger;
using System;

namespace BestHTTP.ServerSentEvents
{
    #region Delegate Declarations

    public delegate void OnStateChangedDelegate(EventSource eventSource, States oldState, States newState);
    public delegate bool OnRetryDelegate(EventSource eventSource);
    public delegate void OnMessageDelegate(EventSource eventSource, Message message);
    public delegate void OnEventDelegate(EventSource eventSource, Message message);
    public delegate void OnErrorDelegate(EventSource eventSource, string error);
    public delegate void OnGeneralEventDelegate(EventSource eventSource);

    #endregion
}
