using System;

namespace BestHTTP.Extensions
{
    /// <summary>
    /// Receives periodic updates with the time elapsed since the previous one.
    /// </summary>
    public interface IHeartbeat
    {
        void OnHeartbeatUpdate(TimeSpan dif);
    }
}
