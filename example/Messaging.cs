using DcfCommunication;
using DcfCommunication.Abstracts;

namespace Example {
   internal static partial class Program {
      /// <summary>
      /// Sends a ULD file to every running program that accepts ULDs, as the messaging part (004)
      /// does for a caller; off Windows the part's own design refuses with PlatformNotSupportedException.
      /// </summary>
      private static void Messaging(string[] args) {
         var uld = File.ReadAllBytes(args[0]);
         Console.WriteLine($"ULD bytes:  {uld.Length}");
         using (var communicator = CommunicationFactory.DefaultInstance.CreateCommunicator()) {
            Console.WriteLine($"Runnable:   {communicator.IsRunnable}");
         }
         var framework = DcfFramework.DefaultInstance;
         try {
            var clients = framework.GetDialuxClientIds();
            Console.WriteLine($"Clients:    {string.Join(", ", clients)}");
            var sent = framework.SendMessage(framework.CreateMessageForSendingUlds(uld, KnownTargets.DialuxProject), clients);
            Console.WriteLine($"Sent:       {sent}");
         }
         catch (PlatformNotSupportedException e) {
            Console.WriteLine($"Refused:    {e.Message}");
         }
      }
   }
}
