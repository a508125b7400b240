/*
 * Sends wrapped messages over the framework, either to listed destinations or awaiting a reply
 * that is returned, mapped or handed to a callback, with null meaning no reply.
 */
using System;
using System.Collections.Generic;

namespace DcfCommunication.Abstracts;

public interface ICommunicationFramework: IDisposable
{
    bool IsRunnable { get; }

    IEnumerable<string> GetClientIDsForFlag(string flag);

    bool SendMessage(IWrappedMessage message, params string[] destinations);

    IWrappedMessage? SendMessageWithReply(IWrappedMessage message);

    T? SendMessageWithReply<T>(IWrappedMessage message, Func<IWrappedMessage, T?> action);

    void SendMessageWithReply(IWrappedMessage message, Action<IWrappedMessage?> action);
}
