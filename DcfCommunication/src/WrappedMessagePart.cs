/*
 * Reads values from a native MessagePart: its own value as a string, or the child parts stored
 * under a key, each checked by DataType before conversion; GetStrings skips children that are not
 * strings.
 */
using System.Collections.Generic;
using System.Linq;
using DcfCommunication.Abstracts;
using Dial.Communication.Net;
using Dial.Communication.Net.Interfaces;

namespace DcfCommunication;

public class WrappedMessagePart(MessagePart messagePart) : IWrappedMessagePart
{
    public MessagePart DcfMessagePart { get; } = messagePart;

    public bool TryGetString(out string part)
    {
        part = string.Empty;
        // A non-string part returns false and leaves part as the empty string rather than
        // converting.
        if (DcfMessagePart.DataType != DataType.kString) return false;
        part = DcfMessagePart.String();
        return true;
    }

    public List<string> GetStrings(string key)
    {
        return GetParts(key)
            .Where(x => x.DataType == DataType.kString)
            .Select(x => x.String())
            .ToList();
    }

    public bool TryGetBoolPart(string key, out bool part, int idx = 0)
    {
        part = false;
        // Returns false with part false when idx is past the children under key or the chosen
        // child is not kBoolean; idx must be non-negative.
        var parts = GetParts(key);
        if (idx >= parts.Count) return false;

        var messagePart = parts[idx];
        if (messagePart.DataType != DataType.kBoolean) return false;
        part = messagePart.Boolean();

        return true;
    }

    private List<MessagePart> GetParts(string key)
    {
        return DcfMessagePart.GetParts(key).ToList();
    }
}
