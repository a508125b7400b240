/*
 * Writes a circle as one SVG circle element on the device's StringBuilder, with its centre,
 * radius, fill, stroke and clip written by SvgFormat.
 */
using Dial.PhotometrySuite.Gfx.Interface;
using System.Text;

namespace Dial.PhotometrySuite.Gfx.Svg;

public class Circle : Interface.Base.Circle
{
    public Circle(Point2D p, double radius, IStrokeAndFillStyle strokeAndFill, IClipPath clipPath = null) : base(p, radius, strokeAndFill, clipPath) { }

    public Circle(double x, double y, double radius, IStrokeAndFillStyle strokeAndFill, IClipPath clipPath = null) : base(x, y, radius, strokeAndFill, clipPath) { }

    /// <summary>
    /// The device must hold a StringBuilder, as the SVG viewport's device does; any other device
    /// fails the cast.
    /// </summary>
    public override void Draw(IGfxDevice gfx)
    {
        ((StringBuilder)gfx.Device).AppendLine(
            $"<circle cx=\"{SvgFormat.Number(X)}\" cy=\"{SvgFormat.Number(Y)}\" r=\"{SvgFormat.Number(Radius)}\"" +
            $"{SvgFormat.StrokeAndFill(StrokeAndFillStyle)}{SvgFormat.Clip(ClipPath)} />");
    }
}
