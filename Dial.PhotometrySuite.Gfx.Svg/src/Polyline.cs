/*
 * Writes an open line through its points as one SVG polyline element on the device's
 * StringBuilder.
 */
using Dial.PhotometrySuite.Gfx.Interface;
using System.Text;

namespace Dial.PhotometrySuite.Gfx.Svg;

public class Polyline : Interface.Base.Polyline
{
    /// <summary>
    /// Points are written as space-separated x,y pairs.
    /// </summary>
    public Polyline(Point2D[] points, IStrokeStyle strokeStyle, IClipPath clipPath = null) : base(points, strokeStyle, clipPath) { }

    /// <summary>
    /// An open line: never filled.
    /// </summary>
    public override void Draw(IGfxDevice gfx)
    {
        ((StringBuilder)gfx.Device).AppendLine(
            $"<polyline points=\"{SvgFormat.Points(Points)}\" fill=\"none\"" +
            $"{SvgFormat.Stroke(StrokeStyle)}{SvgFormat.Clip(ClipPath)} />");
    }
}
