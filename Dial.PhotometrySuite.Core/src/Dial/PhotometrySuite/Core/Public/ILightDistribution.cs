/*
 * Read-only intensity distribution: C and G angle grids with their increments, the intensity
 * table, symmetry, total flux, a threshold and a flag for absolute intensities; it can also carry
 * messages.
 */
using Dial.PhotometrySuite.ErrorHandling.Public;

namespace Dial.PhotometrySuite.Core.Public;

public interface ILightDistribution : IMessageable
{
    public double LdcTypeThreshold { get; }
    public double TotalFlux { get; }
    public double[] CAngles { get; }
    public double[] GAngles { get; }
    public double[] IValues { get; }
    public double CIncrement { get; }
    public double GIncrement { get; }
    public LdtSymmetry LdtSymmetry { get; }
    public bool IsAbsolutePhotometry { get; }
}
