/*
 * Settable holder for a spectrum's Wavelengths and EmissionValues; the copy constructor takes both
 * arrays as the source returns them, without copying.
 */
using Dial.PhotometrySuite.Core.Public;

namespace Dial.PhotometrySuite.Core.Serializable;

public sealed class SpectrumSerializable
{
    public SpectrumSerializable()
    {
    }

    public SpectrumSerializable(ISpectrumImmutable source)
    {
        this.Wavelengths = source.Wavelengths;
        this.EmissionValues = source.EmissionValues;
    }

    public double[] Wavelengths { get; set; }
    public double[] EmissionValues { get; set; }
}
