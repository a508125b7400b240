/*
 * Sends messages on top of an IWrappedFramework: each operation runs one Communicate session whose
 * delegate sends the native Message and, for replies, wraps the answer before passing it to the
 * caller's function or callback. The wrapped framework is registered at construction under a fixed
 * client name, key and the OfferULD flag, and it is disposed with this object.
 */
using System;
using System.Collections.Generic;
using DcfCommunication.Abstracts;
using Dial.Communication.Net;

namespace DcfCommunication;

internal sealed class CommunicationFramework : ICommunicationFramework
{
    private const string UldCreatorKey = "00000000-0000-0000-0000-000000000000";

    private static readonly List<string> Flags = [KnownFlags.OfferUld];

    private readonly IWrappedFramework _framework;

    public CommunicationFramework(ICommunicationFactory factory)
    {
        _framework = factory.CreateWrappedFramework("LuminaireDataTools", UldCreatorKey, Flags);
        // True only when the factory returned the Windows wrapper; the non-Windows wrapper throws
        // on lookup and communication.
        IsRunnable = _framework is WrappedFrameworkWindows;
    }

    public bool IsRunnable { get; }

    public IEnumerable<string> GetClientIDsForFlag(string flag)
    {
        return _framework.GetClientIDsForFlag(flag);
    }

    public bool SendMessage(IWrappedMessage message, params string[] destinations)
    {
        return _framework.Communicate(communicator =>
        {
            // Per-destination replies are not read; the result is only Communicate's return value.
            Message? reply = null;
            foreach (var destination in destinations)
                communicator.Send(destination, message.DcfMessage, ref reply);
        });
    }

    public IWrappedMessage? SendMessageWithReply(IWrappedMessage message)
    {
        return SendMessageWithReply(message, i => i);
    }

    public T? SendMessageWithReply<T>(IWrappedMessage message, Func<IWrappedMessage, T?> action)
    {
        // result is read after Communicate returns, so it stays default(T) if the delegate has not
        // run by then; a null reply reaches action as null instead of as a wrapper.
        var result = default(T);
        _framework.Communicate(communicator =>
        {
            communicator.Send(message.DcfMessage, out var reply);
            result = action.Invoke(reply == null ? null : new WrappedMessage(reply));
        });

        return result;
    }

    public void SendMessageWithReply(IWrappedMessage message, Action<IWrappedMessage?> action)
    {
        _framework.Communicate(communicator =>
        {
            communicator.Send(message.DcfMessage, out var reply);
            action.Invoke(reply == null ? null : new WrappedMessage(reply));
        });
    }

    public void Dispose()
    {
        _framework.Dispose();
        GC.SuppressFinalize(this);
    }

    ~CommunicationFramework()
    {
        _framework?.Dispose();
    }
}
