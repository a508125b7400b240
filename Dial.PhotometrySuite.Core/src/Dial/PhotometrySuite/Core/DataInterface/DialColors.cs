namespace Dial.PhotometrySuite.Core.DataInterface;

/// <summary>
/// The named colours the charts use (the values of the common web colour names). Each read gives
/// a copy, so changing it leaves these untouched.
/// </summary>
public static class DialColors
{
    public static DialColorWrapper Transparent => new(0x00ffffffu);

    public static DialColorWrapper White => new(255, 255, 255);

    public static DialColorWrapper Black => new(0, 0, 0);

    public static DialColorWrapper Red => new(255, 0, 0);

    public static DialColorWrapper Blue => new(0, 0, 255);

    public static DialColorWrapper Gray => new(128, 128, 128);

    public static DialColorWrapper LightGray => new(211, 211, 211);

    public static DialColorWrapper Orange => new(255, 165, 0);

    public static DialColorWrapper Yellow => new(255, 255, 0);
}
