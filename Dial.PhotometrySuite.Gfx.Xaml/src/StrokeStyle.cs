/*
 * Produces stroke-only attributes (thickness, colour and an optional dash pattern) for open shapes
 * such as Line and Polyline.
 */
using Dial.PhotometrySuite.Gfx.Interface;
using Dial.PhotometrySuite.Core.DataInterface;
using System.Globalization;

namespace Dial.PhotometrySuite.Gfx.Xaml;

public class StrokeStyle : IStrokeStyle
{
    /// <summary>
    /// The default is a solid black stroke 1 unit wide, with DashArray left null.
    /// </summary>
    public StrokeStyle()
    {
        Width = 1;
        StrokeColor = DialColors.Black;
    }

    public StrokeStyle(double width, DialColorWrapper strokeColor)
    {
        Width = width;
        StrokeColor = strokeColor;
    }

    public StrokeStyle(double width, DialColorWrapper strokeColor, IDashArray dashArray)
    {
        Width = width;
        DashArray = dashArray;
        StrokeColor = strokeColor;
    }

    public double Width { get; set; }

    public DialColorWrapper StrokeColor { get; set; }

    public IDashArray DashArray { get; set; }

    /// <summary>
    /// A width of 2 with the default DashArray yields StrokeThickness='2', the hex stroke colour,
    /// then StrokeDashArray='5,2'. Without a dash pattern, that attribute is simply omitted.
    /// </summary>
    public object Transform()
    {
        if (DashArray is not null)
            return string.Format(CultureInfo.InvariantCulture, "StrokeThickness='{0}' Stroke='{1}' {2}", Width, ColorTransformation.Color2Hex(StrokeColor), DashArray.Transform());

        return string.Format(CultureInfo.InvariantCulture, "StrokeThickness='{0}' Stroke='{1}'", Width, ColorTransformation.Color2Hex(StrokeColor));
    }
}
