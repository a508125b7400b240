// Stands in for the communicator that the maker's messaging library Dial.Communication.Net hands to
// a CommunicateDelegate: it carries copies of the messages to their receivers and their replies back.
using Dial.Communication.Net.Interfaces;

namespace Dial.Communication.Net;

internal sealed class Communicator : ICommunicator {
   private readonly Framework _sender;

   public Communicator(Framework sender) {
      _sender = sender;
   }

   /// <summary>False once a message of this exchange found no receiver or no reply.</summary>
   public bool AllDelivered { get; private set; } = true;

   public bool Send(string destination, Message message, ref Message? reply) {
      var receiver = Router.Find(destination);
      if (receiver == null || receiver == _sender || !receiver.Receives) {
         AllDelivered = false;
         return false;
      }
      reply = receiver.Receive(_sender.ClientID, message.Copy())?.Copy();
      return true;
   }

   public bool Send(Message message, out Message? reply) {
      foreach (var receiver in Router.ReceiversBesides(_sender)) {
         reply = receiver.Receive(_sender.ClientID, message.Copy())?.Copy();
         if (reply != null) {
            return true;
         }
      }
      reply = null;
      AllDelivered = false;
      return false;
   }
}
