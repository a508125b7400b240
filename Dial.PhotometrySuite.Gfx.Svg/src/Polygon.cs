using Dial.PhotometrySuite.Gfx.Interface;
using System.Text;

namespace Dial.PhotometrySuite.Gfx.Svg;

public class Polygon : Interface.Base.Polygon
{
    public Polygon(Point2D[] points, IStrokeAndFillStyle strokeAndFillStyle, IClipPath clipPath = null) : base(points, strokeAndFillStyle, clipPath) { }

    /// <summary>
    /// Filled even-odd, as the bitmap back end fills: where the outline crosses itself the area is
    /// left empty.
    /// </summary>
    public override void Draw(IGfxDevice gfx)
    {
        ((StringBuilder)gfx.Device).AppendLine(
            $"<polygon points=\"{SvgFormat.Points(Points)}\" fill-rule=\"evenodd\"" +
            $"{SvgFormat.StrokeAndFill(StrokeAndFillStyle)}{SvgFormat.Clip(ClipPath)} />");
    }
}
