/*
 * Returns whether the process runs on Windows, via OperatingSystem.IsWindows; the factory uses it
 * to pick platform variants.
 */
using System;

namespace DcfCommunication.Extensions;

public static class PlatformDetectionExtensions
{
    public static bool IsWindows()
    {
        return OperatingSystem.IsWindows();
    }
}
