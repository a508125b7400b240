/*
 * Wraps a native Message; typed parts are appended under string keys and read back by key, where
 * one key can hold several parts addressed by index.
 */
using System.Collections.Generic;
using Dial.Communication.Net;

namespace DcfCommunication.Abstracts;

public interface IWrappedMessage
{
    Message DcfMessage { get; }

    void AddPart(string key, string value);

    void AddPart(string key, int value);

    void AddPart(string key, byte[] value);

    bool TryGetPart(string key, out IWrappedMessagePart? part, int idx = 0);

    List<IWrappedMessagePart> GetParts(string key);
}
