/*
 * Seam over the native Framework client: looks up client IDs by flag and runs a
 * CommunicateDelegate session.
 */
using System;
using System.Collections.Generic;
using Dial.Communication.Net;

namespace DcfCommunication.Abstracts;

public interface IWrappedFramework : IDisposable
{
    IEnumerable<string> GetClientIDsForFlag(string flag);

    bool Communicate(CommunicateDelegate communicateDelegate);
}
