/*
 * Windows IWrappedFramework holding one native Framework client, created from the client name,
 * secure key and flags. Lookup and Communicate forward to that client, and disposal, explicit or
 * by finalizer, disposes it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using DcfCommunication.Abstracts;
using DcfCommunication.Extensions;
using Dial.Communication.Net;

namespace DcfCommunication;

internal sealed class WrappedFrameworkWindows : IWrappedFramework
{
    private static readonly SemaphoreSlim SyncCommunication = new SemaphoreSlim(1, 1);

    private readonly Framework _framework;

    public WrappedFrameworkWindows(string clientName, string clientSecureKey, List<string> flags)
    {
        // The static semaphore is shared by all instances, so native Framework construction is
        // serialized across them; lookup and Communicate calls take no lock.
        _framework = SyncExtensions.Sync(SyncCommunication, () => new Framework(clientName, clientSecureKey, flags, null, true));
    }

    public IEnumerable<string> GetClientIDsForFlag(string flag)
    {
        // A null ID list from the native client becomes an empty sequence.
        return _framework.GetClientIDsForFlag(flag) ?? [];
    }

    public bool Communicate(CommunicateDelegate communicateDelegate)
    {
        return _framework.Communicate(communicateDelegate);
    }

    private void Dispose(bool disposing)
    {
        _framework?.Dispose();
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    ~WrappedFrameworkWindows()
    {
        Dispose(false);
    }
}
