/*
 * Renders an axis-aligned rectangle as a XAML Rectangle positioned by its top-left X and Y on the
 * canvas, with stroke and fill attributes from the style.
 */
using Dial.PhotometrySuite.Gfx.Interface;
using System.Text;

namespace Dial.PhotometrySuite.Gfx.Xaml;

public class Rectangle : Interface.Base.Rectangle
{
    /// <summary>
    /// Unlike Circle, X and Y go directly into Canvas.Left and Canvas.Top. A rectangle at (10, 20)
    /// sized 30 by 40 therefore spans 10–40 horizontally and 20–60 vertically.
    /// </summary>
    public override void Draw(IGfxDevice gfx)
    {
        ((StringBuilder)gfx.Device).AppendLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "<Rectangle Canvas.Left='{0}' Canvas.Top='{1}' Width='{2}' Height='{3}' {4}/>", X, Y, Width, Height, StrokeAndFillStyle.Transform()));
    }

    public Rectangle(Point2D p, double width, double height, IStrokeAndFillStyle strokeAndFillStyle, IClipPath clipPath = null) : base(p, width, height, strokeAndFillStyle, clipPath) { }

    public Rectangle(double x, double y, double width, double height, IStrokeAndFillStyle strokeAndFillStyle, IClipPath clipPath = null) : base(x, y, width, height, strokeAndFillStyle, clipPath) { }
}
