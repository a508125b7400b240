using System.Globalization;

namespace Dial.PhotometrySuite.Core.DataInterface;

/// <summary>
/// An ARGB colour of the charts and the drawing layer. A struct, so a copy taken from a shared
/// colour (c = DialColors.Yellow; c.Alpha = 32) never changes the shared one.
/// </summary>
public struct DialColorWrapper : IEquatable<DialColorWrapper>
{
    public DialColorWrapper(byte red, byte green, byte blue) : this(red, green, blue, 255)
    {
    }

    public DialColorWrapper(byte red, byte green, byte blue, byte alpha)
    {
        Red = red;
        Green = green;
        Blue = blue;
        Alpha = alpha;
    }

    /// <summary>
    /// From a packed 0xAARRGGBB value (as CieStandards.RgbColours and SKColor hold them).
    /// </summary>
    public DialColorWrapper(uint argb)
        : this((byte)(argb >> 16), (byte)(argb >> 8), (byte)argb, (byte)(argb >> 24))
    {
    }

    /// <summary>
    /// From "#aarrggbb" (SKColor.ToString()) or "#rrggbb" (opaque).
    /// </summary>
    public DialColorWrapper(string hex) : this(ParseHex(hex))
    {
    }

    public DialColorWrapper(DialColorWrapper other) : this(other.Red, other.Green, other.Blue, other.Alpha)
    {
    }

    public byte Red { get; }

    public byte Green { get; }

    public byte Blue { get; }

    public byte Alpha { get; set; }

    /// <summary>
    /// The colour packed as 0xAARRGGBB, the layout SKColor takes.
    /// </summary>
    public uint ColorValue => (uint)(Alpha << 24 | Red << 16 | Green << 8 | Blue);

    public static bool operator ==(DialColorWrapper left, DialColorWrapper right) => left.Equals(right);

    public static bool operator !=(DialColorWrapper left, DialColorWrapper right) => !left.Equals(right);

    public bool Equals(DialColorWrapper other) => ColorValue == other.ColorValue;

    public override bool Equals(object obj) => obj is DialColorWrapper other && Equals(other);

    public override int GetHashCode() => (int)ColorValue;

    /// <summary>
    /// "#aarrggbb", the form the string constructor reads back.
    /// </summary>
    public override string ToString() => "#" + ColorValue.ToString("x8", CultureInfo.InvariantCulture);

    private static uint ParseHex(string hex)
    {
        if (hex == null)
            throw new ArgumentNullException(nameof(hex));
        var digits = hex.TrimStart('#');
        if (digits.Length != 6 && digits.Length != 8)
            throw new FormatException($"'{hex}' is not a colour of the form #aarrggbb or #rrggbb.");
        var value = uint.Parse(digits, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        return digits.Length == 6 ? 0xff000000 | value : value;
    }
}
