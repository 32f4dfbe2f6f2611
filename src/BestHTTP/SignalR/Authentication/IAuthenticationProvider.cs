using BestHTTP;
using BestHTTP.SignalR;

namespace BestHTTP.SignalR.Authentication
{
    /// <summary>
    /// Called when the Authentication is succeded
    /// </summary>
    public delegate void OnAuthenticationSuccededDelegate(IAuthenticationProvider provider);

    /// <summary>
    /// Called when the Authentication is failed
    /// </summary>
    public delegate void OnAuthenticationFailedDelegate(IAuthenticationProvider provider, string reason);
}
