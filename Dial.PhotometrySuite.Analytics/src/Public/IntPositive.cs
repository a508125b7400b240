/*
 * Wraps an int that is checked on conversion: assigning -1 throws ArgumentOutOfRangeException, 0
 * and larger pass, and a default instance holds 0.
 */
namespace Dial.PhotometrySuite.Analytics.Public;

using System;

public struct IntPositive
{
    private readonly int _value;

    private IntPositive(int value)
    {
        if (value < 0)
            throw new ArgumentOutOfRangeException();
        _value = value;
    }

    public static implicit operator IntPositive(int value)
    {
        return new IntPositive(value);
    }

    public static implicit operator int(IntPositive value)
    {
        return value._value;
    }

    public override string ToString() => $"{_value}";
}
