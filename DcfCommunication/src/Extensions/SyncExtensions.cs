/*
 * Runs func while holding the semaphore and returns its result; the release in finally frees the
 * semaphore even if func throws.
 */
using System;
using System.Threading;

namespace DcfCommunication.Extensions;

public static class SyncExtensions
{
    public static T Sync<T>(SemaphoreSlim semaphoreSlim, Func<T> func)
    {
        try
        {
            semaphoreSlim.Wait();
            return func();
        }
        finally
        {
            semaphoreSlim.Release();
        }
    }
}
