using Dial.PhotometrySuite.Core.DataInterface;
using Dial.PhotometrySuite.Gfx.Interface;
using System.Globalization;
using System.Linq;

namespace Dial.PhotometrySuite.Gfx.Svg;

/// <summary>
/// The attribute text the SVG shapes share: numbers, colours, pens, brushes and clip references.
/// Numbers are written with a dot and at most three decimals.
/// </summary>
internal static class SvgFormat
{
    public static string Number(double value) => value.ToString("0.###", CultureInfo.InvariantCulture);

    public static string Points(Point2D[] points) =>
        string.Join(" ", points.Select(p => Number(p.X) + "," + Number(p.Y)));

    /// <summary>
    /// SVG 1.1 paints take no alpha, so a colour is "#rrggbb" plus an opacity attribute when it is
    /// not opaque; a fully transparent colour paints nothing ("none").
    /// </summary>
    public static string Paint(string attribute, DialColorWrapper color)
    {
        if (color.Alpha == 0)
            return $" {attribute}=\"none\"";
        var paint = $" {attribute}=\"#{color.Red:x2}{color.Green:x2}{color.Blue:x2}\"";
        if (color.Alpha < 255)
            paint += $" {attribute}-opacity=\"{Number(color.Alpha / 255.0)}\"";
        return paint;
    }

    /// <summary>
    /// The pen: none for a missing style or a zero width (as the bitmap back end draws no stroke
    /// then); a dash pattern only when both its lengths are positive.
    /// </summary>
    public static string Stroke(IStrokeStyle style)
    {
        if (style == null || style.Width <= 0)
            return " stroke=\"none\"";
        var stroke = Paint("stroke", style.StrokeColor) + $" stroke-width=\"{Number(style.Width)}\"";
        if (style.DashArray != null && style.DashArray.Solid > 0 && style.DashArray.Gap > 0)
            stroke += $" stroke-dasharray=\"{Number(style.DashArray.Solid)},{Number(style.DashArray.Gap)}\"";
        return stroke;
    }

    /// <summary>
    /// The brush: the gradient when one is set, else the fill colour; none without a style.
    /// </summary>
    public static string Fill(IStrokeAndFillStyle style)
    {
        if (style == null)
            return " fill=\"none\"";
        if (style.Gradient != null)
            return $" fill=\"url(#{Escape(style.Gradient.Id)})\"";
        return Paint("fill", style.FillColor);
    }

    public static string StrokeAndFill(IStrokeAndFillStyle style) => Fill(style) + Stroke(style);

    public static string Clip(IClipPath clipPath) =>
        clipPath == null ? string.Empty : $" clip-path=\"url(#{Escape(clipPath.Id)})\"";

    /// <summary>
    /// Escapes the five markup characters for attribute values and element content; null gives
    /// an empty string.
    /// </summary>
    public static string Escape(string text) => System.Security.SecurityElement.Escape(text) ?? string.Empty;
}
