namespace Dial.PhotometrySuite.Core.MathFunctions;

/// <summary>
/// Standard angles, reference values and sampling steps of the photometry code.
/// </summary>
public static class Std
{
    public const double G0Degree = 0.0;
    public const double G90Degree = 90.0;
    public const double G180Degree = 180.0;

    public const double C0Degree = 0.0;
    public const double C90Degree = 90.0;
    public const double C180Degree = 180.0;
    public const double C270Degree = 270.0;
    public const double C360Degree = 360.0;

    /// <summary>
    /// Lamp flux of relative intensity tables (cd/klm), in lm.
    /// </summary>
    public const double ReferenceFlux = 1000.0;

    /// <summary>
    /// Default threshold: 5 % flux share for the LDC type, also used as an angle tolerance.
    /// </summary>
    public const double PercentageTreshold = 0.05;

    /// <summary>
    /// Angle step in degrees for ordinary sampling (charts).
    /// </summary>
    public const double SampleStep = 1.0;

    /// <summary>
    /// Angle step in degrees for fine sampling (beam and field angles).
    /// </summary>
    public const double FinerSampleStep = 0.1;

    /// <summary>
    /// Scale maximum (cd/klm) of a chart whose intensities are all zero.
    /// </summary>
    public const double DefaultMaxIntensity = 100.0;

    /// <summary>
    /// Wraps a C angle into [0, 360): -90 gives 270, 360 gives 0, 450 gives 90.
    /// </summary>
    public static double CheckAngleRangeForC(double cInDegree)
    {
        var c = cInDegree % C360Degree;
        if (c < 0.0)
        {
            c += C360Degree;
        }

        // A tiny negative remainder plus 360 can round to 360 itself.
        return c >= C360Degree ? 0.0 : c;
    }
}
