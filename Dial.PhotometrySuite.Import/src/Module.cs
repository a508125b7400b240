using Dial.PhotometrySuite.Core.Public;
using Dial.PhotometrySuite.Import.Public;

namespace Dial.PhotometrySuite.Import;

/// <summary>
/// Factory entry points of the photometry import.
/// </summary>
public static class Module
{
    /// <summary>
    /// The mode is handed to the photometry data it creates. With OneIfAbsolute the light output
    /// ratio and downward flux fraction of an LDT are taken from the file; with CalculatedResult
    /// they are calculated from the intensity table (IES files always calculate them).
    /// </summary>
    public static IPhotometryParser CreatePhotometryParser(LorReturnMode lorReturnMode = LorReturnMode.CalculatedResult) => new PhotometryParser(lorReturnMode);

    public static IFileTypeDetector CreateFileTypeDetector() => new FileTypeDetector();
}
