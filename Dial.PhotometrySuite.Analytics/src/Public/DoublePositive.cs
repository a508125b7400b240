/*
 * Wraps a double that is rejected when negative: the implicit conversion from double throws
 * ArgumentOutOfRangeException for -1.0 but accepts 0.0, and a default instance holds 0.
 */
namespace Dial.PhotometrySuite.Analytics.Public;

using System;

public struct DoublePositive
{
    private readonly double _value;

    private DoublePositive(double value)
    {
        if (value < 0.0)
            throw new ArgumentOutOfRangeException();
        _value = value;
    }

    public static implicit operator DoublePositive(double value)
    {
        return new DoublePositive(value);
    }

    public static implicit operator double(DoublePositive value)
    {
        return value._value;
    }

    public override string ToString() => $"{_value}";
}
