/*
 * Builds the communication objects in their platform variant. On Windows each call gets a new
 * native framework wrapper, and the Windows message factory is used. On other platforms, shared
 * instances whose lookup, communication and message creation throw PlatformNotSupportedException
 * are used. A lazily created process-wide factory serves callers that pass no factory of their
 * own.
 */
using System.Collections.Generic;
using System.Threading;
using DcfCommunication.Abstracts;
using DcfCommunication.Extensions;

namespace DcfCommunication;

public sealed class CommunicationFactory : ICommunicationFactory
{
    private static readonly SemaphoreSlim DefaultInstanceLock = new SemaphoreSlim(1, 1);

    private static ICommunicationFactory? _defaultInstance = null;

    public static ICommunicationFactory DefaultInstance
    {
        get
        {
            // This read takes no lock once the instance exists; the second check inside the
            // semaphore stops two threads that both saw null from creating two factories.
            if (_defaultInstance != null) return _defaultInstance;

            try
            {
                DefaultInstanceLock.Wait();
                if (_defaultInstance != null) return _defaultInstance;

                return _defaultInstance ??= new CommunicationFactory();
            }
            finally
            {
                DefaultInstanceLock.Release();
            }
        }
    }

    public ICommunicationFramework CreateCommunicator()
    {
        // Each communicator asks this factory for its own wrapped framework in its constructor.
        return new CommunicationFramework(this);
    }

    public IWrappedFramework CreateWrappedFramework(string clientName, string clientSecureKey, List<string> flags)
    {
        return PlatformDetectionExtensions.IsWindows()
            ? new WrappedFrameworkWindows(clientName, clientSecureKey, flags)
            : WrappedFrameworkLinux.DefaultInstance;
    }

    public IWrappedMessageFactory CreateMessageFactory()
    {
        return PlatformDetectionExtensions.IsWindows()
            ? WrappedMessageFactoryWindows.DefaultInstance
            : WrappedMessageFactoryLinux.DefaultInstance;
    }
}
