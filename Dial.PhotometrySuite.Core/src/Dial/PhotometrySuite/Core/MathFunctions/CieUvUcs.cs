namespace Dial.PhotometrySuite.Core.MathFunctions;

/// <summary>
/// Uniform chromaticity coordinates: CIE 1960 (u, v) or CIE 1976 (u', v').
/// </summary>
public readonly struct CieUvUcs
{
    public CieUvUcs(double u, double v)
    {
        U = u;
        V = v;
    }

    public double U { get; }

    public double V { get; }
}
