// Stand-in for the BestHTTP types that the game's BestHTTP files only name: bare declarations, no behaviour.
namespace BestHTTP.SignalR
{
	public class Connection { }
	public class NegotiationData { }
}

namespace BestHTTP.SignalR.JsonEncoders { public interface IJsonEncoder { } }
namespace BestHTTP.SignalR.Messages { public interface IServerMessage { } }
namespace BestHTTP.SignalR.Transports { public abstract class TransportBase { } }
namespace BestHTTP.SignalR.Authentication { public interface IAuthenticationProvider { } }

namespace BestHTTP.ServerSentEvents
{
	public class EventSource { }
	public class Message { }
}
