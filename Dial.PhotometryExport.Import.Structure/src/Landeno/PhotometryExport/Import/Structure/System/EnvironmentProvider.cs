/*
 * Returns the running system's platform ID, which decides where the daily log file is written.
 */
using Dial.PhotometryExport.Import.Structure.Abstractions.System;

namespace Dial.PhotometryExport.Import.Structure.System;

internal class EnvironmentProvider : IEnvironmentProvider
{
    public PlatformID GetCurrentPlatformId()
    {
        return Environment.OSVersion.Platform;
    }
}
