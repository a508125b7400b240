// Stands in for Framework of the maker's messaging library Dial.Communication.Net ("DCF"), which is
// not in the repo: one registered client of the message router that joins the programs of one
// process (see Router.cs). The real library's transport, endpoint and ctor arguments are unknown.
namespace Dial.Communication.Net;

/// <summary>Runs one exchange with the other clients through the communicator it is given.</summary>
public delegate void CommunicateDelegate(Interfaces.ICommunicator communicator);

/// <summary>A client's handler of the messages sent to it; what it returns is the reply (or none).</summary>
public delegate Message? ReceiveDelegate(string senderId, Message message);

/// <summary>
/// A messaging client under a name, key and flags. Clients built with <c>register</c> true are
/// listed by flag and reached by their id; a client with a receive handler answers what it is sent.
/// </summary>
public sealed class Framework : IDisposable {
   private readonly ReceiveDelegate? _receive;
   private int _disposed;

   public Framework(string clientName, string clientSecureKey, List<string> flags, ReceiveDelegate? receive, bool register) {
      ClientName = clientName;
      ClientSecureKey = clientSecureKey;
      Flags = flags.ToList();
      _receive = receive;
      ClientID = Router.NewClientId(clientName);
      if (register) {
         Router.Register(this);
      }
   }

   public string ClientID { get; }

   public string ClientName { get; }

   public string ClientSecureKey { get; }

   public IReadOnlyList<string> Flags { get; }

   internal bool Receives => _receive != null && _disposed == 0;

   /// <summary>The ids of the registered clients that carry the flag.</summary>
   public IEnumerable<string> GetClientIDsForFlag(string flag) {
      return Router.ClientIdsForFlag(flag);
   }

   /// <summary>
   /// Runs the delegate with a communicator of this client; false when this client is disposed or
   /// when a message sent in the exchange found no receiver (or, sent without destination, no reply).
   /// </summary>
   public bool Communicate(CommunicateDelegate communicateDelegate) {
      if (_disposed != 0) {
         return false;
      }
      var communicator = new Communicator(this);
      communicateDelegate(communicator);
      return communicator.AllDelivered;
   }

   internal Message? Receive(string senderId, Message message) {
      return _receive?.Invoke(senderId, message);
   }

   /// <summary>Leaves the router; later calls do nothing.</summary>
   public void Dispose() {
      if (Interlocked.Exchange(ref _disposed, 1) == 0) {
         Router.Unregister(this);
      }
   }
}
