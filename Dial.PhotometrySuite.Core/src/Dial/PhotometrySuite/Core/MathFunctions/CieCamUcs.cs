namespace Dial.PhotometrySuite.Core.MathFunctions;

/// <summary>
/// CAM02-UCS coordinates J', a', b'. Mutable, so array elements can be summed in place.
/// </summary>
public struct CieCamUcs
{
    public CieCamUcs(double j, double a, double b)
    {
        J = j;
        A = a;
        B = b;
    }

    public double J { get; set; }

    public double A { get; set; }

    public double B { get; set; }

    /// <summary>
    /// Hue angle atan2(b', a') in degrees, 0 to below 360.
    /// </summary>
    public readonly double GetHueInDegree()
    {
        var hue = Math.Atan2(B, A).ToDegree();
        return hue < 0.0 ? hue + Std.C360Degree : hue;
    }
}
