/*
 * Holds the luminous flux and fraction for one solid-angle type; ToString prints flux with two
 * decimals and the fraction as a percentage.
 */
namespace Dial.PhotometrySuite.Analytics.Public;

public struct SolidAngleResult
{
    public SolidAngleResult(SolidAngleType solidAngleType, double flux, double fraction) : this()
    {
        SolidAngleType = solidAngleType;
        LuminousFlux = flux;
        Fraction = fraction;
    }

    public SolidAngleType SolidAngleType { get; }
    public double Fraction { get; }
    public double LuminousFlux { get; }

    public override string ToString() =>
        $"SolidAngleType {SolidAngleType.ToString()}, {LuminousFlux:F2} lm, Fraction {Fraction:P1}";

}
