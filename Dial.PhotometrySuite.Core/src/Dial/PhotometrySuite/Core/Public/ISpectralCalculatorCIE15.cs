/*
 * Colour calculations after CIE 15 on a spectrum: XYZ, 1960 and 1976 UCS coordinates, CCT,
 * colour-rendering indices and conversion to an RGB integer.
 */
using Dial.PhotometrySuite.Core.MathFunctions;

namespace Dial.PhotometrySuite.Core.Public;

public interface ISpectralCalculatorCIE15
{
    public bool TryGetCieRa8Value(out double ra8);
    public bool TryGetCieRa14Value(out double ra14);
    public bool TryGetCieColourRenderingValue(int whichOne, out double rValue);
    public bool TryGetCieCctValue(CieUvUcs uv1960, out double cct);
    public CieUvUcs GetCie1960UcsCoordinates(CieXYZ xyz1931);
    public CieUvUcs GetCie1976UcsLuvCoordinates(CieUvUcs uv1960);
    public CieXYZ GetCie1931XyzCoordinates(bool normalize = true);

    /// <summary>
    /// Takes the CCT, 1960 coordinates and XYZ values that the getters above produce, so those are
    /// obtained before this call.
    /// </summary>
    public void DoCriCalculations(double cct, CieUvUcs uv1960, CieXYZ xyz1931);
    public int GetRgbColorFromCie(CieXYZ xyz, bool calcZFromXAndY = true);
    public int GetRgbColorFromCie(double x, double y, bool calcZFromXAndY = true);
}
