/*
 * Read-only spectrum given as two arrays: wavelengths and emission values.
 */
namespace Dial.PhotometrySuite.Core.Public;

public interface ISpectrumImmutable
{
    public double[] Wavelengths { get; }
    public double[] EmissionValues { get; }
}
