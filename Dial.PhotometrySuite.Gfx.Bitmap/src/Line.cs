/*
 * Draws one straight segment between two points with a stroke paint, inside an optional clip. The
 * canvas state is saved before clipping and restored in a finally block, so the clip affects only
 * this line.
 */
using Dial.PhotometrySuite.Core.MathFunctions;
using Dial.PhotometrySuite.Gfx.Interface;
using Dial.PhotometrySuite.Gfx.Interface.Base;
using SkiaSharp;

namespace Dial.PhotometrySuite.Gfx.Bitmap;

public class Line : Dial.PhotometrySuite.Gfx.Interface.Base.Line
{
    public Line(Point2D start, Point2D target, IStrokeStyle strokeStyle, IClipPath clipPath = null) : base(start, target, strokeStyle, clipPath)
    {
    }

    public Line(double x1, double y1, double x2, double y2, IStrokeStyle strokeStyle, IClipPath clipPath = null) : base(x1, y1, x2, y2, strokeStyle, clipPath)
    {
    }

    public override void Draw(IGfxDevice gfx)
    {
        // A zero-width line draws nothing; because this return comes before Save, no Restore is
        // needed.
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
            // The double coordinates are narrowed to float, the precision SkiaSharp draws with.
            using (SKPaint paint = StrokesAndFillingsFactory.GetStrokePaint(this.StrokeStyle))
                surface.DrawLine((float)this.X1, (float)this.Y1, (float)this.X2, (float)this.Y2, paint);
        }
        finally
        {
            surface.Restore();
        }
    }
}
