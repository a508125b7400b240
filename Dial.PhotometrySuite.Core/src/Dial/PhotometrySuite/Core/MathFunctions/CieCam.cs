namespace Dial.PhotometrySuite.Core.MathFunctions;

/// <summary>
/// CIECAM02 appearance correlates: lightness J, colourfulness M and hue angle h in degrees.
/// </summary>
public readonly struct CieCam
{
    public CieCam(double j, double m, double h)
    {
        J = j;
        M = m;
        H = h;
    }

    public double J { get; }

    public double M { get; }

    /// <summary>
    /// Hue angle in degrees.
    /// </summary>
    public double H { get; }

    /// <summary>
    /// Chroma C = M / FL^0.25 for the luminance adaptation factor FL.
    /// </summary>
    public double GetCFromM(double fl) => M / Math.Pow(fl, 0.25);
}
