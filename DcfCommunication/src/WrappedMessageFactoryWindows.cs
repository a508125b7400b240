/*
 * Windows message factory that, per request, returns a new WrappedMessage around a fresh native
 * Message of the matching MessageTypes value; callers add the parts afterwards. The shared
 * instance is created on first access.
 */
using DcfCommunication.Abstracts;
using Dial.Communication.Net;

namespace DcfCommunication;

internal sealed class WrappedMessageFactoryWindows : IWrappedMessageFactory
{
    private static IWrappedMessageFactory? _defaultInstance;

    public static IWrappedMessageFactory DefaultInstance => _defaultInstance ??= new WrappedMessageFactoryWindows();

    public IWrappedMessage ManufacturerValidRequest()
    {
        return new WrappedMessage(new Message(MessageTypes.ManufValidRequest));
    }

    public IWrappedMessage ManufacturerFeaturesRequest()
    {
        return new WrappedMessage(new Message(MessageTypes.ManufFeaturesRequest));
    }

    public IWrappedMessage UldData()
    {
        return new WrappedMessage(new Message(MessageTypes.ULDData));
    }
}
