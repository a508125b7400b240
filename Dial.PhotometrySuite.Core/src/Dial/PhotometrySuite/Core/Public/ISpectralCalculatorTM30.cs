/*
 * Colour-rendition metrics after TM-30: Rf and Rg, plus sample coordinates and gamuts for test and
 * reference.
 */
using Dial.PhotometrySuite.Core.MathFunctions;

namespace Dial.PhotometrySuite.Core.Public;

public interface ISpectralCalculatorTM30
{
    public bool TryGetRfValue(out double rf);
    public bool TryGetRgValue(out double rg);
    public CieCamUcs[] RefCoords { get; }
    public CieCamUcs[] TestCoords { get; }
    public CieCamUcs[] AbsoluteGamutOfTest { get; }
    public CieCamUcs[] AbsoluteGamutOfReference { get; }
    public Sample[] NormalizedGamutOfTest { get; }
    public Sample[] NormalizedGamutOfReference { get; }

    /// <summary>
    /// Takes a CCT as input, such as one obtained from the CIE 15 calculator.
    /// </summary>
    public void DoColourRenditionCalculation(double cct);
}
