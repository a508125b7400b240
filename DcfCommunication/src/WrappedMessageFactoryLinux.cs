/*
 * Non-Windows message factory whose three creators each throw PlatformNotSupportedException naming
 * the creator and Environment.OSVersion. Building any message on these platforms therefore fails
 * before parts can be added. The shared instance is created on first access.
 */
using System;
using DcfCommunication.Abstracts;

namespace DcfCommunication;

internal sealed class WrappedMessageFactoryLinux : IWrappedMessageFactory
{
    private static IWrappedMessageFactory? _defaultInstance;

    public static IWrappedMessageFactory DefaultInstance => _defaultInstance ??= new WrappedMessageFactoryLinux();

    public IWrappedMessage ManufacturerValidRequest()
    {
        throw new PlatformNotSupportedException($"{nameof(ManufacturerValidRequest)} is not supported on {Environment.OSVersion}");
    }

    public IWrappedMessage ManufacturerFeaturesRequest()
    {
        throw new PlatformNotSupportedException($"{nameof(ManufacturerFeaturesRequest)} is not supported on {Environment.OSVersion}");
    }

    public IWrappedMessage UldData()
    {
        throw new PlatformNotSupportedException($"{nameof(UldData)} is not supported on {Environment.OSVersion}");
    }
}
