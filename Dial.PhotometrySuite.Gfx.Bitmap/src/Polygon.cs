/*
 * Fills and outlines a closed polygon inside an optional clip. The points are converted once into
 * a closed array whose repeated first point serves both the filled path and the outline. The fill
 * uses a solid color or, when the style has a gradient, a horizontal gradient; the stroke is
 * skipped at zero width.
 */
using System.Linq;
using Dial.PhotometrySuite.Core.DataInterface;
using Dial.PhotometrySuite.Core.MathFunctions;
using Dial.PhotometrySuite.Gfx.Interface;
using Dial.PhotometrySuite.Gfx.Interface.Base;
using SkiaSharp;

namespace Dial.PhotometrySuite.Gfx.Bitmap;

public class Polygon : Dial.PhotometrySuite.Gfx.Interface.Base.Polygon
{
    public Polygon(Point2D[] points, IStrokeAndFillStyle strokeAndFillStyle, IClipPath clipPath = null) : base(points, strokeAndFillStyle, clipPath)
    {
    }

    public override void Draw(IGfxDevice gfx)
    {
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
            SKPoint[] polygon = this.Points.TransformForPolygon();
            if (this.StrokeAndFillStyle.FillColor != DialColors.Transparent ||
                this.StrokeAndFillStyle.Gradient != null)
            {
                // The gradient runs from the X of the first point to the X of the entry at Length
                // - 3; with four input points the closed array has five entries, so that entry is
                // the third point.
                using (SKPaint fillPaint = this.StrokeAndFillStyle.Gradient == null
                           ? StrokesAndFillingsFactory.GetFillPaint(this.StrokeAndFillStyle)
                           : StrokesAndFillingsFactory.GetFillPaintGradient(this.StrokeAndFillStyle,
                               (int)polygon[0].X, (int)polygon[polygon.Length - 3].X))
                using (SKPath path = new SKPath())
                {
                    // Even-odd filling leaves regions enclosed an even number of times unfilled,
                    // which matters only for self-intersecting outlines.
                    path.FillType = SKPathFillType.EvenOdd;
                    path.MoveTo(polygon.First());
                    for (int index = 1; index < polygon.Length; ++index)
                        path.LineTo(polygon[index]);
                    path.Close();
                    surface.DrawPath(path, fillPaint);
                }
            }

            if (!this.StrokeAndFillStyle.Width.IsZero())
            {
                // Polygon point mode joins each consecutive pair of points, and the repeated first
                // point supplies the closing edge.
                using (SKPaint strokePaint = StrokesAndFillingsFactory.GetStrokePaint(this.StrokeAndFillStyle))
                    surface.DrawPoints(SKPointMode.Polygon, polygon, strokePaint);
            }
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
