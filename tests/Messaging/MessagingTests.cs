/*
 * Runs the messaging API against receivers registered inside the test process. Host registers a
 * client with one flag and a callback that records each message and may return a reply.
 * DcfFramework, built from WindowsFactory, lists the accepting clients and sends to them, or sends
 * a request and returns the answer. The last test uses the default factory instead and expects
 * calls to throw off Windows.
 */
using DcfCommunication;
using DcfCommunication.Abstracts;
using Dial.Communication.Net;
using Xunit;

namespace Tests.Messaging {
   /// <summary>
   /// 004 over the stand-in framework, with receivers registered here acting as the host's
   /// programs. The Windows classes are the ones that talk; they are built here on any platform.
   /// </summary>
   public class MessagingTests {
      /// <summary>
      /// Wires in the Windows communicator, wrapped framework and message factory explicitly, so
      /// these classes run whatever the platform.
      /// </summary>
      private sealed class WindowsFactory : ICommunicationFactory {
         public ICommunicationFramework CreateCommunicator() => new CommunicationFramework(this);

         public IWrappedFramework CreateWrappedFramework(string clientName, string clientSecureKey, List<string> flags) =>
            new WrappedFrameworkWindows(clientName, clientSecureKey, flags);

         public IWrappedMessageFactory CreateMessageFactory() => WrappedMessageFactoryWindows.DefaultInstance;
      }

      /// <summary>
      /// Every message lands in received before the optional answer runs. Without an answer the
      /// callback returns null, as in the ULD test, where no reply is expected.
      /// </summary>
      private static Framework Host(string flag, List<Message> received, ReceiveDelegate? answer = null) {
         return new Framework("Host", "host-key", new List<string> { flag }, (sender, message) => {
            received.Add(message);
            return answer?.Invoke(sender, message);
         }, true);
      }

      [Fact]
      public void A_uld_reaches_each_client_that_accepts_ulds_and_none_other() {
         var first = new List<Message>();
         var second = new List<Message>();
         var other = new List<Message>();
         using var a = Host(KnownFlags.AcceptUld, first);
         using var b = Host(KnownFlags.AcceptUld, second);
         using var c = Host(KnownFlags.SaveLuminaire, other);
         using var framework = new DcfFramework(new WindowsFactory());

         // Only the two clients with the ULD-accepting flag are listed, in registration order, as
         // the assert below shows. The SaveLuminaire flag keeps c out.
         var clients = framework.GetDialuxClientIds();
         var sent = framework.SendMessage(framework.CreateMessageForSendingUlds(new byte[] { 1, 2, 3 }, KnownTargets.Database), clients);

         Assert.True(sent);
         Assert.Equal(new[] { a.ClientID, b.ClientID }, clients);
         Assert.Empty(other);
         foreach (var message in first.Concat(second)) {
            Assert.Equal(MessageTypes.ULDData, message.Type);
            // The payload and the target travel as separate parts, and each is found exactly once.
            Assert.Equal(new byte[] { 1, 2, 3 }, message.GetParts(KnownMessageParts.Uld).Single().Binary());
            Assert.Equal(KnownTargets.Database, message.GetParts(KnownMessageParts.Target).Single().String());
         }
         // Each accepting client received the ULD exactly once.
         Assert.Single(first);
         Assert.Single(second);
      }

      [Fact]
      public void The_reply_to_a_manufacturer_valid_request_comes_back() {
         var received = new List<Message>();
         using var host = Host(KnownFlags.AcceptUld, received, (sender, request) => {
            var reply = new Message(request.Type);
            var name = request.GetParts(KnownMessageParts.ManufacturerName).Single().String();
            // AddPart returns the new part, so Valid nests under ManufacturerName. Valid is true
            // only when the requested name is the one checked here.
            reply.AddPart(KnownMessageParts.ManufacturerName, name).AddPart(KnownMessageParts.Valid, name == "Acme");
            return reply;
         });
         using var framework = new DcfFramework(new WindowsFactory());

         var reply = framework.SendMessageWithReply(framework.CreateMessageForManufValidRequest("Acme"));

         Assert.True(reply!.TryGetPart(KnownMessageParts.ManufacturerName, out var part));
         Assert.True(part!.TryGetBoolPart(KnownMessageParts.Valid, out var valid));
         Assert.True(valid);
         Assert.Equal(MessageTypes.ManufValidRequest, Assert.Single(received).Type);
      }

      [Fact]
      public void The_reply_to_a_manufacturer_features_request_reaches_the_callback() {
         var received = new List<Message>();
         using var host = Host(KnownFlags.AcceptUld, received, (sender, request) => {
            var reply = new Message(request.Type);
            var manufacturer = reply.AddPart(KnownMessageParts.ManufacturerName, "Acme");
            manufacturer.AddPart(KnownMessageParts.Flag, "Export");
            manufacturer.AddPart(KnownMessageParts.Flag, "Datasheet");
            return reply;
         });
         using var framework = new DcfFramework(new WindowsFactory());

         // The callback maps the reply to the Flag strings under the manufacturer part.
         // SendMessageWithReply returns what the callback returns, with the order kept.
         var features = framework.SendMessageWithReply(framework.CreateMessageForManufFeatureRequest("Acme"),
            reply => reply.GetParts(KnownMessageParts.ManufacturerName).Single().GetStrings(KnownMessageParts.Flag));

         Assert.Equal(new[] { "Export", "Datasheet" }, features);
         Assert.Equal(MessageTypes.ManufFeaturesRequest, Assert.Single(received).Type);
      }

      [Fact]
      public void Without_an_accepting_client_the_uld_is_not_sent() {
         using var framework = new DcfFramework(new WindowsFactory());

         var clients = framework.GetDialuxClientIds();

         Assert.Empty(clients);
         // No client is registered in this test, so the list is empty, and sending to it reports
         // false rather than throwing.
         Assert.False(framework.SendMessage(framework.CreateMessageForSendingUlds(new byte[] { 1 }, KnownTargets.DialuxProject), clients));
      }

      [Fact]
      public void Without_a_receiver_a_request_has_no_reply() {
         using var framework = new DcfFramework(new WindowsFactory());

         // A request that nobody answers gives null instead of an exception.
         Assert.Null(framework.SendMessageWithReply(framework.CreateMessageForManufValidRequest("Acme")));
      }

      [Fact]
      public void Off_windows_the_factory_gives_calls_that_throw() {
         if (OperatingSystem.IsWindows()) {
            return;
         }
         var factory = CommunicationFactory.DefaultInstance;
         using var framework = new DcfFramework(factory);

         // Building the framework doesn't throw. The communicator reports itself as not runnable,
         // and each of the calls below throws PlatformNotSupportedException.
         Assert.False(factory.CreateCommunicator().IsRunnable);
         Assert.Throws<PlatformNotSupportedException>(() => framework.GetDialuxClientIds());
         Assert.Throws<PlatformNotSupportedException>(() => framework.CreateMessageForManufValidRequest("Acme"));
         Assert.Throws<PlatformNotSupportedException>(() => framework.SendMessageWithReply(new WrappedMessage(new Message(MessageTypes.ULDData))));
      }
   }
}
