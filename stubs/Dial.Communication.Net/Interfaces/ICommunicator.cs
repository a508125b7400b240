// Stands in for the communicator type of the maker's messaging library Dial.Communication.Net.
namespace Dial.Communication.Net.Interfaces;

public interface ICommunicator {
   /// <summary>Delivers the message to the client with that id; its answer (or null) goes into reply.</summary>
   bool Send(string destination, Message message, ref Message? reply);

   /// <summary>Offers the message to the other receiving clients in turn; the first answer is the reply.</summary>
   bool Send(Message message, out Message? reply);
}
