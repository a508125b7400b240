using Dial.PhotometrySuite.Gfx.Interface;
using System.Text;

namespace Dial.PhotometrySuite.Gfx.Svg;

public class Rectangle : Interface.Base.Rectangle
{
    public Rectangle(Point2D p, double width, double height, IStrokeAndFillStyle strokeAndFillStyle, IClipPath clipPath = null) : base(p, width, height, strokeAndFillStyle, clipPath) { }

    public Rectangle(double x, double y, double width, double height, IStrokeAndFillStyle strokeAndFillStyle, IClipPath clipPath = null) : base(x, y, width, height, strokeAndFillStyle, clipPath) { }

    /// <summary>
    /// SVG draws no rectangle of negative size, so a negative width or height is turned into the
    /// same box spanned from the other corner (as the bitmap back end draws it).
    /// </summary>
    public override void Draw(IGfxDevice gfx)
    {
        var x = Width < 0 ? X + Width : X;
        var y = Height < 0 ? Y + Height : Y;
        ((StringBuilder)gfx.Device).AppendLine(
            $"<rect x=\"{SvgFormat.Number(x)}\" y=\"{SvgFormat.Number(y)}\" width=\"{SvgFormat.Number(Math.Abs(Width))}\" height=\"{SvgFormat.Number(Math.Abs(Height))}\"" +
            $"{SvgFormat.StrokeAndFill(StrokeAndFillStyle)}{SvgFormat.Clip(ClipPath)} />");
    }
}
