using System.Globalization;

namespace Dial.PhotometrySuite.Core.Public;

public struct CgDirection
{
    public CgDirection(double c, double g)
    {
        this.C = c;
        this.G = g;
    }

    /// <summary>
    /// Rotation around vertical axis (set with lamp pointing downwards) [°].
    /// </summary>
    public double C { get; }

    /// <summary>
    /// Rotation of luminous flux around horizontal axis (set with lamp pointing downwards) [°].
    /// </summary>
    public double G { get; }

    /// <summary>
    /// Always uses the invariant culture with one decimal. Example: C 90 and G 12.34 give "C(90.0°)
    /// G(12.3°)".
    /// </summary>
    public override string ToString()
    {
        return string.Format(CultureInfo.InvariantCulture,
            "C({0:f1}°) G({1:f1}°)",
            this.C,
            this.G);
    }
}
