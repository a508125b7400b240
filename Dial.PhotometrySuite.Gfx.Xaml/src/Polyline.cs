/*
 * Renders an open chain of points as a XAML Polyline with stroke-only attributes appended to the
 * device's StringBuilder, with the points formatted by PointExtension.
 */
using Dial.PhotometrySuite.Gfx.Interface;
using System.Text;

namespace Dial.PhotometrySuite.Gfx.Xaml;

public class Polyline : Interface.Base.Polyline
{
    public Polyline(Point2D[] points, IStrokeStyle strokeStyle, IClipPath clipPath = null) : base(points, strokeStyle, clipPath) { }

    public override void Draw(IGfxDevice gfx)
    {
        ((StringBuilder)gfx.Device).AppendLine(string.Format("<Polyline Points='{0}' {1}/>", Points.Transform(), StrokeStyle.Transform()));
    }
}
