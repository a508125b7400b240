/*
 * Puts the lookup of the current platform identifier behind a replaceable interface.
 */
using System;

namespace Dial.PhotometryExport.Import.Structure.Abstractions.System;

public interface IEnvironmentProvider
{
	public PlatformID GetCurrentPlatformId();
}
