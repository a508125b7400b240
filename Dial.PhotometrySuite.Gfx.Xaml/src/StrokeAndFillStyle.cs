/*
 * Produces the attribute string shared by filled shapes: stroke thickness, stroke colour, an
 * optional dash pattern, and a fill. The fill is either a flat colour or a reference to a gradient
 * resource by Id. Each of the four combinations of dash and gradient presence picks its own format
 * string.
 */
using Dial.PhotometrySuite.Gfx.Interface;
using Dial.PhotometrySuite.Core.DataInterface;
using System.Globalization;

namespace Dial.PhotometrySuite.Gfx.Xaml;

public class StrokeAndFillStyle : IStrokeAndFillStyle
{
    /// <summary>
    /// The defaults are a 1-unit black stroke with a transparent fill, so a shape shows only its
    /// outline.
    /// </summary>
    public StrokeAndFillStyle()
    {
        Width = 1;
        StrokeColor = DialColors.Black;
        FillColor = DialColors.Transparent;
    }

    public StrokeAndFillStyle(double width, DialColorWrapper strokeColor, DialColorWrapper fillColor)
    {
        Width = width;
        StrokeColor = strokeColor;
        FillColor = fillColor;
    }

    /// <summary>
    /// FillColor is left unset here, and Transform ignores it whenever Gradient is set. Gradient
    /// has no setter, so only this constructor can attach one.
    /// </summary>
    public StrokeAndFillStyle(double width, DialColorWrapper strokeColor, ILinearGradient gradient)
    {
        Width = width;
        Gradient = gradient;
        StrokeColor = strokeColor;
    }

    public DialColorWrapper StrokeColor { get; set; }

    public DialColorWrapper FillColor { get; set; }

    public double Width { get; set; }

    public IDashArray DashArray { get; set; }

    public ILinearGradient Gradient { get; }

    public object Transform()
    {
        if (DashArray is not null && Gradient is null)
            return string.Format(CultureInfo.InvariantCulture, "StrokeThickness='{0}' Stroke='{1}' {2} Fill='{3}'", Width, ColorTransformation.Color2Hex(StrokeColor), DashArray.Transform(), ColorTransformation.Color2Hex(FillColor));
        // A gradient fill becomes Fill='{StaticResource id}'. The doubled braces are literal
        // braces in string.Format, and the id has to match a brush key declared in the canvas
        // resources.
        if (DashArray is not null && Gradient is not null)
            return string.Format(CultureInfo.InvariantCulture, "StrokeThickness='{0}' Stroke='{1}' {2} Fill='{{StaticResource {3}}}'", Width, ColorTransformation.Color2Hex(StrokeColor), DashArray.Transform(), Gradient.Id);
        if (DashArray is null && Gradient is null)
            return string.Format(CultureInfo.InvariantCulture, "StrokeThickness='{0}' Stroke='{1}' Fill='{2}'", Width, ColorTransformation.Color2Hex(StrokeColor), ColorTransformation.Color2Hex(FillColor));
        if (DashArray is null && Gradient is not null)
            return string.Format(CultureInfo.InvariantCulture, "StrokeThickness='{0}' Stroke='{1}' Fill='{{StaticResource {2}}}'", Width, ColorTransformation.Color2Hex(StrokeColor), Gradient.Id);
        // The four tests above cover every combination of the two null checks, so this line is not
        // reached.
        return string.Empty;
    }
}
