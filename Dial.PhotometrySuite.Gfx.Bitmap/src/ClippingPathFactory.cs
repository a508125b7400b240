/*
 * Turns a clip shape into SkiaSharp path geometry and appends the matching figure to the caller's
 * path. It tests the shape as a rectangle, then as a polygon, then as a circle. A shape of any
 * other kind leaves the path untouched.
 */
using System;
using Dial.PhotometrySuite.Gfx.Interface;
using SkiaSharp;

namespace Dial.PhotometrySuite.Gfx.Bitmap;

internal static class ClippingPathFactory
{
    public static void SetupClippingPath(INonDrawable shape, SKPath path)
    {
        IRectangle rectangle = shape as IRectangle;
        IPolygon polygon;
        ICircle circle;
        if (rectangle != null)
        {
            SetupGraphicsPath(rectangle, path);
            return;
        }
        else
        {
            polygon = shape as IPolygon;
            if (polygon == null)
            {
                circle = shape as ICircle;
                if (circle == null)
                    return;
            }
            else
            {
                SetupGraphicsPath(polygon, path);
                return;
            }
        }
        SetupGraphicsPath(circle, path);
    }

    private static void SetupGraphicsPath(ICircle circle, SKPath path)
    {
        // Convert.ToInt32 rounds to the nearest integer with ties to even, so a radius of 10.5
        // becomes 10 and a center of 3.5 becomes 4; values outside the int range throw
        // OverflowException.
        int radius = Convert.ToInt32(circle.Radius);
        int x = Convert.ToInt32(circle.X);
        int y = Convert.ToInt32(circle.Y);
        path.AddCircle(x, y, radius);
    }

    private static void SetupGraphicsPath(IPolygon polygon, SKPath path)
    {
        // The true argument closes the figure back to its first point.
        path.AddPoly(polygon.Points.Transform(), true);
    }

    private static void SetupGraphicsPath(IRectangle rectangle, SKPath path)
    {
        // The rectangle's corner and size are rounded the same way as the circle's values.
        int x = Convert.ToInt32(rectangle.X);
        int y = Convert.ToInt32(rectangle.Y);
        int width = Convert.ToInt32(rectangle.Width);
        int height = Convert.ToInt32(rectangle.Height);
        path.AddRect(SKRect.Create(x, y, width, height));
    }
}
