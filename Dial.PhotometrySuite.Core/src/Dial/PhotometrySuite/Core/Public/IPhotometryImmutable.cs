/*
 * Read-only photometry: a distribution with conversion factor and Eulumdat-extension symmetry,
 * flux and luminance classifications.
 */
using Dial.PhotometrySuite.Core.BaseFormat;

namespace Dial.PhotometrySuite.Core.Public;

public interface IPhotometryImmutable : ILightDistribution
{
    public double ConversionFactor { get; }
    public ElxSymmetry ElxSymmetry { get; } // Eulumdat extension
    public ElxFluxDistribution ElxFluxDistribution { get; }
    public ElxLuminanceDistribution ElxLuminanceDistribution { get; }
    public ILightDistribution LightDistribution { get; }
}
