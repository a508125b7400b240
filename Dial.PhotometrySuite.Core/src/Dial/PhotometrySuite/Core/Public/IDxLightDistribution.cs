/*
 * Writable counterpart of ILightDistribution: it redeclares the angle grids, intensity table,
 * symmetry, flux and absolute flag with setters, and adds one operation on the intensity table.
 */
using Dial.PhotometrySuite.ErrorHandling.Public;

namespace Dial.PhotometrySuite.Core.Public;

public interface IDxLightDistribution : ILightDistribution, IMessageable
{
    public double TotalFlux { get; set; }
    public double[] CAngles { get; set; }
    public double[] GAngles { get; set; }
    public double[] IValues { get; set; }
    public LdtSymmetry LdtSymmetry { get; set; }
    public bool IsAbsolutePhotometry { get; set; }

    public void ExtendITableIfRotationally();
}
