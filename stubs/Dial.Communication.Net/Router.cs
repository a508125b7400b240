// Stands in for the transport of the maker's messaging library Dial.Communication.Net: the clients
// (Framework instances) registered in this process, found by id and by flag.
namespace Dial.Communication.Net;

internal static class Router {
   private static readonly object Gate = new object();
   private static readonly List<Framework> Clients = new List<Framework>();
   private static int _lastId;

   public static string NewClientId(string clientName) {
      return $"{clientName}#{Interlocked.Increment(ref _lastId)}";
   }

   public static void Register(Framework client) {
      lock (Gate) {
         Clients.Add(client);
      }
   }

   public static void Unregister(Framework client) {
      lock (Gate) {
         Clients.Remove(client);
      }
   }

   public static List<string> ClientIdsForFlag(string flag) {
      lock (Gate) {
         return Clients.Where(c => c.Flags.Contains(flag)).Select(c => c.ClientID).ToList();
      }
   }

   public static Framework? Find(string clientId) {
      lock (Gate) {
         return Clients.FirstOrDefault(c => c.ClientID == clientId);
      }
   }

   /// <summary>The registered clients other than the sender that receive messages, in order of registration.</summary>
   public static List<Framework> ReceiversBesides(Framework sender) {
      lock (Gate) {
         return Clients.Where(c => c != sender && c.Receives).ToList();
      }
   }
}
