/*
 * Wraps a native MessagePart, reading its own string value or its nested string and boolean parts
 * by key and index.
 */
using System.Collections.Generic;
using Dial.Communication.Net;

namespace DcfCommunication.Abstracts;

public interface IWrappedMessagePart
{
    MessagePart DcfMessagePart { get; }

    bool TryGetString(out string part);

    List<string> GetStrings(string key);

    bool TryGetBoolPart(string key, out bool part, int idx = 0);
}
