/*
 * Adapts a native Message: part writes go straight to it, and each read copies the parts for a key
 * into a fresh list of WrappedMessagePart wrappers.
 */
using System.Collections.Generic;
using System.Linq;
using DcfCommunication.Abstracts;
using Dial.Communication.Net;

namespace DcfCommunication;

public class WrappedMessage(Message dcfMessage) : IWrappedMessage
{
    public Message DcfMessage { get; } = dcfMessage;

    public void AddPart(string key, string value)
    {
        DcfMessage.AddPart(key, value);
    }

    public void AddPart(string key, int value)
    {
        DcfMessage.AddPart(key, value);
    }

    public void AddPart(string key, byte[] value)
    {
        DcfMessage.AddPart(key, value);
    }

    public bool TryGetPart(string key, out IWrappedMessagePart? part, int idx = 0)
    {
        part = null;
        var parts = GetParts(key);
        // Only the upper bound is checked, so idx must be non-negative. With two parts under a
        // key, idx 1 returns the second and idx 2 returns false with part null.
        if (idx >= parts.Count) return false;
        part = parts[idx];

        return true;
    }

    public List<IWrappedMessagePart> GetParts(string key)
    {
        return DcfMessage.GetParts(key).Select(x => (IWrappedMessagePart)new WrappedMessagePart(x)).ToList();
    }
}
