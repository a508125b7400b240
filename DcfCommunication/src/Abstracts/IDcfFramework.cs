/*
 * Public entry point that looks up clients, builds the three message kinds (ULD data, manufacturer
 * validity request, manufacturer feature request) and sends them; DcfFramework fills messages from
 * a message factory and forwards sends to a communicator.
 */
using System;

namespace DcfCommunication.Abstracts;

public interface IDcfFramework: IDisposable
{
    string[] GetDialuxClientIds();

    IWrappedMessage CreateMessageForSendingUlds(byte[] uldBytes, string target);

    IWrappedMessage CreateMessageForManufValidRequest(string manufacturer);

    IWrappedMessage CreateMessageForManufFeatureRequest(string manufacturer);

    bool SendMessage(IWrappedMessage message, params string[] destinations);

    IWrappedMessage? SendMessageWithReply(IWrappedMessage message);

    T? SendMessageWithReply<T>(IWrappedMessage message, Func<IWrappedMessage, T?> action);

    void SendMessageWithReply(IWrappedMessage message, Action<IWrappedMessage?> action);
}
