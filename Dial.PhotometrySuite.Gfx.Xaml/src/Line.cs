/*
 * Writes a straight segment from (X1,Y1) to (X2,Y2) as a XAML Line element, with stroke attributes
 * supplied by the stroke style's Transform.
 */
using Dial.PhotometrySuite.Gfx.Interface;
using System.Text;

namespace Dial.PhotometrySuite.Gfx.Xaml;

public class Line : Interface.Base.Line
{
    public Line(Point2D start, Point2D target, IStrokeStyle strokeStyle, IClipPath clipPath = null) : base(start, target, strokeStyle, clipPath) { }

    public Line(double x1, double y1, double x2, double y2, IStrokeStyle strokeStyle, IClipPath clipPath = null) : base(x1, y1, x2, y2, strokeStyle, clipPath) { }

    /// <summary>
    /// Invariant culture keeps decimal points in coordinates, so 1.5 stays '1.5' instead of '1,5'
    /// under a comma-decimal locale.
    /// </summary>
    public override void Draw(IGfxDevice gfx)
    {
        ((StringBuilder)gfx.Device).AppendLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "<Line X1='{0}' Y1='{1}' X2='{2}' Y2='{3}' {4} />", X1, Y1, X2, Y2, StrokeStyle.Transform()));
    }
}
