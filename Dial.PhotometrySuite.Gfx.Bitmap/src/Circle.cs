/*
 * Draws a circle on the SkiaSharp canvas held by the graphics device, inside an optional clip
 * shape, filling it first and then outlining it with paints from StrokesAndFillingsFactory. The
 * canvas state is saved before clipping and restored in a finally block, so the clip never carries
 * over to later shapes on the same canvas, even when drawing throws or returns early.
 */
using Dial.PhotometrySuite.Core.DataInterface;
using Dial.PhotometrySuite.Core.MathFunctions;
using Dial.PhotometrySuite.Gfx.Interface;
using Dial.PhotometrySuite.Gfx.Interface.Base;
using SkiaSharp;

namespace Dial.PhotometrySuite.Gfx.Bitmap;

public class Circle : Dial.PhotometrySuite.Gfx.Interface.Base.Circle
{
    public Circle(Point2D p, double radius, IStrokeAndFillStyle strokeAndFill, IClipPath clipPath = null) : base(p, radius, strokeAndFill, clipPath)
    {
    }

    public Circle(double x, double y, double radius, IStrokeAndFillStyle strokeAndFill, IClipPath clipPath = null) : base(x, y, radius, strokeAndFill, clipPath)
    {
    }

    public override void Draw(IGfxDevice gfx)
    {
        // The device must wrap an SKCanvas; any other object makes this cast throw
        // InvalidCastException.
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
            // The fill comes before the stroke so the outline is painted on top of it.
            if (this.StrokeAndFillStyle.FillColor != DialColors.Transparent ||
                this.StrokeAndFillStyle.Gradient != null)
            {
                using (SKPaint fillPaint = StrokesAndFillingsFactory.GetFillPaint(this.StrokeAndFillStyle))
                    surface.DrawCircle((float)this.X, (float)this.Y, (float)this.Radius, fillPaint);
            }

            // A zero stroke width skips the outline; returning here still runs the finally block,
            // so Restore balances the earlier Save.
            if (this.StrokeAndFillStyle.Width.IsZero())
                return;
            using (SKPaint strokePaint = StrokesAndFillingsFactory.GetStrokePaint(this.StrokeAndFillStyle))
                surface.DrawCircle((float)this.X, (float)this.Y, (float)this.Radius, strokePaint);
        }
        finally
        {
            surface.Restore();
        }
    }

    public override object Transform()
    {
        return null;
    }
}
