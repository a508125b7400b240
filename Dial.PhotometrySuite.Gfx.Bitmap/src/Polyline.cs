/*
 * Strokes an open chain of segments through the points inside an optional clip. Unlike Polygon, no
 * closing edge is added, and a zero stroke width returns before the canvas is touched.
 */
using Dial.PhotometrySuite.Core.MathFunctions;
using Dial.PhotometrySuite.Gfx.Interface;
using SkiaSharp;

namespace Dial.PhotometrySuite.Gfx.Bitmap;

public class Polyline : Dial.PhotometrySuite.Gfx.Interface.Base.Polyline
{
    public Polyline(Point2D[] points, IStrokeStyle strokeStyle, IClipPath clipPath = null) : base(points, strokeStyle, clipPath)
    {
    }

    public override void Draw(IGfxDevice gfx)
    {
        if (this.StrokeStyle.Width.IsZero())
            return;
        SKCanvas surface = (SKCanvas)gfx.Device;
        try
        {
            surface.Save();
            if (this.ClipPath != null)
            {
                using (SKPath skPath = new SKPath())
                {
                    ClippingPathFactory.SetupClippingPath(this.ClipPath.Shape, skPath);
                    surface.ClipPath(skPath, SKClipOperation.Intersect, false);
                }
            }

            // Polygon point mode connects each point to the next, so n points give n - 1 segments;
            // four points draw three segments.
            using (SKPaint paint = StrokesAndFillingsFactory.GetStrokePaint(this.StrokeStyle))
                surface.DrawPoints(SKPointMode.Polygon, this.Points.Transform(), paint);
        }
        finally
        {
            surface.Restore();
        }
    }
}
