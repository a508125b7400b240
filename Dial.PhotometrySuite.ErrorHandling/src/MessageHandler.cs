/*
 * Passes a message to whatever handlers subscribe to MessageReceived and returns their answer, or
 * Undefined when no handler is attached.
 */
using Dial.PhotometrySuite.ErrorHandling.Public;

namespace Dial.PhotometrySuite.ErrorHandling {
   internal class MessageHandler : IMessageHandler {
      #region Methods (1) 

      // Public Methods (1) 

      public event MessageEventHandler? MessageReceived;

      public MessageResult SendMessage(object? sender, MessageEventArgs e) {
         if (MessageReceived == null) {
            return MessageResult.Undefined;
         }
         // With several subscribers, every handler runs in order and only the last one's result is
         // returned.
         return MessageReceived(sender, e);
      }
      #endregion Methods 
   }
}
