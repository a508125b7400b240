/*
 * Writable spectrum; both arrays can be replaced through setters.
 */
namespace Dial.PhotometrySuite.Core.Public;

public interface ISpectrumMutable : ISpectrumImmutable
{
    public new double[] Wavelengths { get; set; }
    public new double[] EmissionValues { get; set; }
}
