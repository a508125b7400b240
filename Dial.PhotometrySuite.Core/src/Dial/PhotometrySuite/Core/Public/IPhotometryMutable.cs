/*
 * Writable photometry view; new redeclares each member with a setter, including the wrapped
 * LightDistribution, which can be replaced as a whole.
 */
using Dial.PhotometrySuite.Core.BaseFormat;

namespace Dial.PhotometrySuite.Core.Public;

public interface IPhotometryMutable : IPhotometryImmutable
{
    public new double ConversionFactor { get; set; }
    public new ElxSymmetry ElxSymmetry { get; set; }
    public new ElxFluxDistribution ElxFluxDistribution { get; set; }
    public new ElxLuminanceDistribution ElxLuminanceDistribution { get; set; }
    public new ILightDistribution LightDistribution { get; set; }
}
