/*
 * Public entry point that builds typed messages and sends them. Message bodies come from the
 * platform's message factory and get their parts here under KnownMessageParts keys. Sending and
 * client lookup go to a communicator, and both the factory and the communicator come from one
 * ICommunicationFactory. A shared instance on the default factory is created lazily under a
 * semaphore, and disposing this object disposes the communicator.
 */
using System;
using System.Linq;
using System.Threading;
using DcfCommunication.Abstracts;

namespace DcfCommunication;

public sealed class DcfFramework : IDcfFramework
{
    private static readonly SemaphoreSlim DefaultInstanceLock = new SemaphoreSlim(1, 1);

    private readonly ICommunicationFramework _framework;
    private readonly IWrappedMessageFactory _messageFactory;

    private static IDcfFramework? _defaultInstance;

    public static IDcfFramework DefaultInstance
    {
        get
        {
            // The first read takes no lock; the recheck under the semaphore gives concurrent first
            // callers one shared instance.
            if (_defaultInstance != null) return _defaultInstance;

            try
            {
                DefaultInstanceLock.Wait();
                if (_defaultInstance != null) return _defaultInstance;

                return _defaultInstance ??= new DcfFramework();
            }
            finally
            {
                DefaultInstanceLock.Release();
            }
        }
    }

    public DcfFramework(ICommunicationFactory factory)
    {
        _framework = factory.CreateCommunicator();
        _messageFactory = factory.CreateMessageFactory();
    }

    public DcfFramework() : this(CommunicationFactory.DefaultInstance)
    {
    }

    public string[] GetDialuxClientIds()
    {
        // A null sequence from the communicator becomes an empty array; on non-Windows the
        // wrapper's PlatformNotSupportedException propagates instead.
        return _framework.GetClientIDsForFlag(KnownFlags.AcceptUld)?.ToArray() ?? [];
    }

    public IWrappedMessage CreateMessageForSendingUlds(byte[] uldBytes, string target)
    {
        // Parts are added in this order: Entity, EntityVersion, ULD bytes, Target. For example,
        // target "Project" yields Entity "Luminaire", EntityVersion 1, the bytes, then Target
        // "Project". On non-Windows, UldData() throws before any part is added.
        var message = _messageFactory.UldData();
        message.AddPart(KnownMessageParts.Entity, KnownMessageContents.UldData.Entity);
        message.AddPart(KnownMessageParts.EntityVersion, KnownMessageContents.UldData.EntityVersion);
        message.AddPart(KnownMessageParts.Uld, uldBytes);
        message.AddPart(KnownMessageParts.Target, target);

        return message;
    }

    public IWrappedMessage CreateMessageForManufValidRequest(string manufacturer)
    {
        var message = _messageFactory.ManufacturerValidRequest();
        message.AddPart(KnownMessageParts.ManufacturerName, manufacturer);

        return message;
    }

    public IWrappedMessage CreateMessageForManufFeatureRequest(string manufacturer)
    {
        var message = _messageFactory.ManufacturerFeaturesRequest();
        message.AddPart(KnownMessageParts.ManufacturerName, manufacturer);

        return message;
    }

    public bool SendMessage(IWrappedMessage message, params string[] destinations)
    {
        // An empty destination list returns false without contacting the framework; for example,
        // SendMessage(msg) with no destinations gives false.
        return destinations.Length != 0 && _framework.SendMessage(message, destinations);
    }

    public IWrappedMessage? SendMessageWithReply(IWrappedMessage message)
    {
        return _framework.SendMessageWithReply(message);
    }

    public T? SendMessageWithReply<T>(IWrappedMessage message, Func<IWrappedMessage, T?> action)
    {
        return _framework.SendMessageWithReply(message, action);
    }

    public void SendMessageWithReply(IWrappedMessage message, Action<IWrappedMessage?> action)
    {
        _framework.SendMessageWithReply(message, action);
    }

    public void Dispose()
    {
        _framework.Dispose();
        GC.SuppressFinalize(this);
    }

    ~DcfFramework()
    {
        _framework?.Dispose();
    }
}
