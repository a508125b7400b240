/*
 * Draws an axis-aligned box on the SkiaSharp canvas held by the device. The canvas state is saved
 * first, the shape's clip path is intersected with any clip already set, and then the box is
 * filled and stroked with paints built from StrokeAndFillStyle. Transform gives no markup for this
 * back end.
 */
using Dial.PhotometrySuite.Core.DataInterface;
using Dial.PhotometrySuite.Core.MathFunctions;
using Dial.PhotometrySuite.Gfx.Interface;
using Dial.PhotometrySuite.Gfx.Interface.Base;
using SkiaSharp;

namespace Dial.PhotometrySuite.Gfx.Bitmap;

public class Rectangle : Dial.PhotometrySuite.Gfx.Interface.Base.Rectangle
{
    public Rectangle(Point2D p, double width, double height, IStrokeAndFillStyle strokeAndFillStyle, IClipPath clipPath = null) : base(p, width, height, strokeAndFillStyle, clipPath)
    {
    }

    public Rectangle(double x, double y, double width, double height, IStrokeAndFillStyle strokeAndFillStyle, IClipPath clipPath = null) : base(x, y, width, height, strokeAndFillStyle, clipPath)
    {
    }

    /// <summary>
    /// Same order as Circle: optional clip, fill, then stroke, all undone by Restore.
    /// </summary>
    public override void Draw(IGfxDevice gfx)
    {
        // The cast needs the device to hold an SKCanvas; any other object throws here, before
        // Save, so no Restore runs.
        SKCanvas surface = (SKCanvas)gfx.Device;
        try
        {
            surface.Save();
            if (this.ClipPath != null)
            {
                using (SKPath skPath = new SKPath())
                {
                    ClippingPathFactory.SetupClippingPath(this.ClipPath.Shape, skPath);
                    // Intersect narrows any clip already on the canvas rather than replacing it;
                    // antialiasing is off, so clip edges are hard.
                    surface.ClipPath(skPath, SKClipOperation.Intersect, false);
                }
            }
            // As in Circle, a gradient alone triggers the fill, but only FillColor reaches the
            // paint.
            if (this.StrokeAndFillStyle.FillColor != DialColors.Transparent ||
                this.StrokeAndFillStyle.Gradient != null)
            {
                // X, Y is the top-left corner; for example, (10, 20, 30, 40) covers x 10 to 40 and
                // y 20 to 60.
                using (SKPaint fillPaint = StrokesAndFillingsFactory.GetFillPaint(this.StrokeAndFillStyle))
                    surface.DrawRect((float)this.X, (float)this.Y, (float)this.Width, (float)this.Height, fillPaint);
            }

            // Returns inside try, so the finally still restores the canvas.
            if (this.StrokeAndFillStyle.Width.IsZero())
                return;
            using (SKPaint strokePaint = StrokesAndFillingsFactory.GetStrokePaint(this.StrokeAndFillStyle))
                surface.DrawRect((float)this.X, (float)this.Y, (float)this.Width, (float)this.Height, strokePaint);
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
