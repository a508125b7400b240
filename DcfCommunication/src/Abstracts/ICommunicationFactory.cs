/*
 * Creates the communicator, the wrapped native framework client and the message factory, each of
 * which CommunicationFactory picks per platform.
 */
using System.Collections.Generic;

namespace DcfCommunication.Abstracts;

public interface ICommunicationFactory
{
    ICommunicationFramework CreateCommunicator();

    IWrappedFramework CreateWrappedFramework(string clientName, string clientSecureKey, List<string> flags);

    IWrappedMessageFactory CreateMessageFactory();
}
