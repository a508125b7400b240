/*
 * Lets callers obtain an IMessageHandler while the concrete MessageHandler class stays internal.
 */
using Dial.PhotometrySuite.ErrorHandling.Public;

namespace Dial.PhotometrySuite.ErrorHandling {
   public static class Module {
      public static IMessageHandler CreateMessageHandler() {
         return new MessageHandler();
      }
   }
}
