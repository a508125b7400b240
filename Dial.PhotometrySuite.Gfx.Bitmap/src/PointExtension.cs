/*
 * Converts Point2D arrays to SkiaSharp points with float coordinates; TransformForPolygon also
 * repeats the first point at the end so the outline closes.
 */
using System.Linq;
using Dial.PhotometrySuite.Gfx.Interface;
using SkiaSharp;

namespace Dial.PhotometrySuite.Gfx.Bitmap;

internal static class PointExtension
{
    public static SKPoint[] Transform(this Point2D[] points)
    {
        SKPoint[] skPointArray = new SKPoint[points.Length];
        for (int index = 0; index < skPointArray.Length; ++index)
            skPointArray[index] = new SKPoint((float)points[index].X, (float)points[index].Y);
        return skPointArray;
    }

    public static SKPoint[] TransformForPolygon(this Point2D[] points)
    {
        // Three points give four entries, the last a copy of the first; an empty input gives one
        // default point.
        SKPoint[] source = new SKPoint[points.Length + 1];
        for (int index = 0; index < source.Length - 1; ++index)
            source[index] = new SKPoint((float)points[index].X, (float)points[index].Y);
        source[source.Length - 1] = source.First();
        return source;
    }
}
