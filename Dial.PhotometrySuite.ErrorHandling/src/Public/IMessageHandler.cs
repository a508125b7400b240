/*
 * Defines the message contract: a delegate that answers with a MessageResult, a handler that
 * raises and returns it, and IMessageable for objects exposing such a handler.
 */
namespace Dial.PhotometrySuite.ErrorHandling.Public {
   public delegate MessageResult MessageEventHandler(object? sender, MessageEventArgs e);

   public interface IMessageHandler {
      event MessageEventHandler? MessageReceived;
      MessageResult SendMessage(object? sender, MessageEventArgs e);
   }

   public interface IMessageable {
      IMessageHandler MsgHandler { get; }
   }
}
