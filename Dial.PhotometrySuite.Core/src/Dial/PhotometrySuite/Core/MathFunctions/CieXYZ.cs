namespace Dial.PhotometrySuite.Core.MathFunctions;

/// <summary>
/// CIE 1931 triple: tristimulus X, Y, Z, or chromaticity x, y, z with the luminance kept in
/// Brightness.
/// </summary>
public struct CieXYZ
{
    public CieXYZ(double x, double y, double z)
    {
        X = x;
        Y = y;
        Z = z;
        Brightness = 0.0;
    }

    public double X { get; }

    public double Y { get; }

    public double Z { get; }

    /// <summary>
    /// Luminance (Y) belonging to a chromaticity triple.
    /// </summary>
    public double Brightness { get; set; }

    /// <summary>
    /// Chromaticity: X, Y and Z divided by their sum, so they add up to 1; Brightness becomes this
    /// Y. A zero sum returns the triple unchanged.
    /// </summary>
    public readonly CieXYZ GetNormalized()
    {
        var sum = X + Y + Z;
        if (sum == 0.0)
        {
            return this;
        }

        return new CieXYZ(X / sum, Y / sum, Z / sum) { Brightness = Y };
    }
}
