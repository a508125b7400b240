/*
 * Carries one message's type and text, optionally the ParsingError behind it, plus a settable
 * MessageResult for a reply.
 */
namespace Dial.PhotometrySuite.ErrorHandling.Public {
   public class MessageEventArgs : System.EventArgs {
      #region Properties (4) 

      /// <summary>
      /// Leaves MessageText null and MessageType at Error, since Error is the enum's zero value.
      /// </summary>
      public MessageEventArgs() {
      }

      public MessageEventArgs(MessageType messageType, string messageText) {
         MessageType = messageType;
         MessageText = messageText;
      }

      public MessageEventArgs(MessageType messageType, ParsingError error) {
         MessageType = messageType;
         // The text comes from the error's Description, so handlers reading only MessageText still
         // see it.
         MessageText = error.Description;
         Error = error;
      }

      public string MessageText { get; }

      public MessageType MessageType { get; }
      public ParsingError Error { get; set; }

      public MessageResult MessageResult { get; set; }
      #endregion Properties 
   }
}
