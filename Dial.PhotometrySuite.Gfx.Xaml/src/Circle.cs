/*
 * Renders a circle as a XAML Ellipse line appended to the device's StringBuilder, turning its
 * centre and radius into a bounding box.
 */
using Dial.PhotometrySuite.Gfx.Interface;
using System.Globalization;
using System.Text;

namespace Dial.PhotometrySuite.Gfx.Xaml;

public class Circle : Interface.Base.Circle
{
    public override void Draw(IGfxDevice gfx)
    {
        // An Ellipse is placed by the top-left corner of its bounding box, so centre (10, 20) with
        // radius 5 gives Left 5, Top 15, and Width and Height 10.
        var x = X - Radius;
        var y = Y - Radius;

        var size = Radius * 2;

        ((StringBuilder)gfx.Device).AppendLine(string.Format(CultureInfo.InvariantCulture, "<Ellipse Canvas.Left='{0}' Canvas.Top='{1}' Width='{2}' Height='{3}' {4}/>", x, y, size, size, StrokeAndFillStyle.Transform()));
    }

    public Circle(Point2D p, double radius, IStrokeAndFillStyle strokeAndFill, IClipPath clipPath = null) : base(p, radius, strokeAndFill, clipPath) { }

    public Circle(double x, double y, double radius, IStrokeAndFillStyle strokeAndFill, IClipPath clipPath = null) : base(x, y, radius, strokeAndFill, clipPath) { }
}
