/*
 * Non-Windows IWrappedFramework whose lookup and communication members throw
 * PlatformNotSupportedException naming the member and Environment.OSVersion. The factory hands out
 * one lazily created shared instance. Dispose does nothing, so one holder disposing it leaves it
 * usable for the others.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using DcfCommunication.Abstracts;
using Dial.Communication.Net;

namespace DcfCommunication;

internal sealed class WrappedFrameworkLinux : IWrappedFramework
{
    private static readonly SemaphoreSlim DefaultInstanceLock = new SemaphoreSlim(1, 1);

    private static IWrappedFramework? _defaultInstance;

    public static IWrappedFramework DefaultInstance
    {
        get
        {
            // Checked without the lock first, then again under it, so concurrent first callers
            // create one instance.
            if (_defaultInstance != null) return _defaultInstance;

            try
            {
                DefaultInstanceLock.Wait();
                if (_defaultInstance != null) return _defaultInstance;

                return _defaultInstance ??= new WrappedFrameworkLinux();
            }
            finally
            {
                DefaultInstanceLock.Release();
            }
        }
    }

    public IEnumerable<string> GetClientIDsForFlag(string flag)
    {
        throw new PlatformNotSupportedException($"{nameof(GetClientIDsForFlag)} is not supported on {Environment.OSVersion}");
    }

    public bool Communicate(CommunicateDelegate communicateDelegate)
    {
        throw new PlatformNotSupportedException($"{nameof(Communicate)} is not supported on {Environment.OSVersion}");
    }

    public void Dispose() { }
}
