namespace Dial.PhotometrySuite.Core.Public;

/// <summary>
///     Represents line light source sample data, including both
///     X coordinate (angle in deg (0-pi)) and Y (field value in candela)
///     at that position.
/// </summary>
public struct Sample
{
    /// <summary>
    /// Immutable pair: X is the angle, Y the intensity in candela there.
    /// </summary>
    public Sample(double x, double y)
    {
        X = x;
        Y = y;
    }

    public double X { get; }

    public double Y { get; }
}
