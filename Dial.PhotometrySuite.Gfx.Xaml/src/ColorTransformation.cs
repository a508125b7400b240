/*
 * Formats a colour as a XAML hex string in #AARRGGBB order, alpha first, using either the colour's
 * own alpha or an alpha derived from an opacity.
 */
using Dial.PhotometrySuite.Core.DataInterface;

namespace Dial.PhotometrySuite.Gfx.Xaml;

internal static class ColorTransformation
{
    public static string Color2Hex(DialColorWrapper color)
    {
        var r = color.Red;
        var g = color.Green;
        var b = color.Blue;

        var a = color.Alpha;

        return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", a, r, g, b);
    }

    public static string Color2Hex(DialColorWrapper color, double opacity)
    {
        var r = color.Red;
        var g = color.Green;
        var b = color.Blue;

        // An opacity of 0.5 gives 127.5, which Convert.ToInt32 rounds to the even value 128 (hex
        // 80).
        var a = Convert.ToInt32(opacity * 255);

        return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", a, r, g, b);
    }
}
