/*
 * Writes a straight line as one SVG line element on the device's StringBuilder, from its two end
 * points.
 */
using Dial.PhotometrySuite.Gfx.Interface;
using System.Text;

namespace Dial.PhotometrySuite.Gfx.Svg;

public class Line : Interface.Base.Line
{
    public Line(Point2D start, Point2D target, IStrokeStyle strokeStyle, IClipPath clipPath = null) : base(start, target, strokeStyle, clipPath) { }

    public Line(double x1, double y1, double x2, double y2, IStrokeStyle strokeStyle, IClipPath clipPath = null) : base(x1, y1, x2, y2, strokeStyle, clipPath) { }

    /// <summary>
    /// A line gets only a pen, no fill; a null style or a width of zero or less gives stroke none,
    /// so nothing shows.
    /// </summary>
    public override void Draw(IGfxDevice gfx)
    {
        ((StringBuilder)gfx.Device).AppendLine(
            $"<line x1=\"{SvgFormat.Number(X1)}\" y1=\"{SvgFormat.Number(Y1)}\" x2=\"{SvgFormat.Number(X2)}\" y2=\"{SvgFormat.Number(Y2)}\"" +
            $"{SvgFormat.Stroke(StrokeStyle)}{SvgFormat.Clip(ClipPath)} />");
    }
}
