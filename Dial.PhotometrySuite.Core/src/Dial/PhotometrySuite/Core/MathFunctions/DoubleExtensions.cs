namespace Dial.PhotometrySuite.Core.MathFunctions;

/// <summary>
/// Comparisons, conversions and in-place array operations on doubles.
/// </summary>
public static class DoubleExtensions
{
    /// <summary>
    /// Default absolute tolerance of IsZero, IsEqual and IsPositive (as Module.MathToolBox).
    /// </summary>
    private const double Tolerance = 1.1102230246251565E-14;

    public static bool IsZero(this double value) => Math.Abs(value) <= Tolerance;

    public static bool IsZero(this double value, double tolerance) => Math.Abs(value) <= tolerance;

    public static bool IsEqual(this double value, double other) => Math.Abs(value - other) <= Tolerance;

    public static bool IsEqual(this double value, double other, double tolerance) => Math.Abs(value - other) <= tolerance;

    /// <summary>
    /// Greater than zero by more than the default tolerance.
    /// </summary>
    public static bool IsPositive(this double value) => value > Tolerance;

    public static double ToRadian(this double degree) => degree * Math.PI / 180.0;

    public static double ToDegree(this double radian) => radian * 180.0 / Math.PI;

    /// <summary>
    /// Limits value to [min, max].
    /// </summary>
    public static double Clamp(this double value, double min, double max) =>
        value < min ? min : value > max ? max : value;

    /// <summary>
    /// Rounds to the nearest int, halves away from zero (2.5 gives 3).
    /// </summary>
    public static int ToInt(this double value) => (int)Math.Round(value, MidpointRounding.AwayFromZero);

    /// <summary>
    /// Scales the values in place so that the largest magnitude becomes 1 (a relative spectrum);
    /// an empty or all-zero array is left unchanged.
    /// </summary>
    public static void Normalize(this double[] values)
    {
        var max = 0.0;
        foreach (var value in values)
        {
            var magnitude = Math.Abs(value);
            if (magnitude > max) max = magnitude;
        }

        if (max == 0.0 || double.IsInfinity(max))
        {
            return;
        }

        for (var i = 0; i < values.Length; i++)
        {
            values[i] /= max;
        }
    }

    /// <summary>
    /// Multiplies every value by factor, in place.
    /// </summary>
    public static void Scale(this double[] values, double factor)
    {
        for (var i = 0; i < values.Length; i++)
        {
            values[i] *= factor;
        }
    }
}
