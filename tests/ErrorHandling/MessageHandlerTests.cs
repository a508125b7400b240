/*
 * Checks that the message handler passes a message to its MessageReceived listener and returns the
 * listener's answer, and that with no listener SendMessage returns Undefined.
 */
using Dial.PhotometrySuite.ErrorHandling;
using Dial.PhotometrySuite.ErrorHandling.Public;
using Xunit;

namespace Tests.ErrorHandling {
   public class MessageHandlerTests {
      [Fact]
      public void A_question_reaches_the_listener_and_its_answer_comes_back() {
         var handler = Module.CreateMessageHandler();
         MessageEventArgs? received = null;
         // The listener records the event arguments and answers No, so both directions can be
         // checked.
         handler.MessageReceived += (sender, e) => { received = e; return MessageResult.No; };

         var result = handler.SendMessage(this, new MessageEventArgs(MessageType.Question, "Overwrite?"));

         Assert.Equal(MessageResult.No, result);
         Assert.Equal("Overwrite?", received!.MessageText);
      }

      [Fact]
      public void Without_a_listener_the_answer_is_undefined() {
         var result = Module.CreateMessageHandler().SendMessage(this, new MessageEventArgs(MessageType.Error, "x"));
         Assert.Equal(MessageResult.Undefined, result);
      }
   }
}
