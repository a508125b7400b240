/*
 * Turns a point array into the space-separated 'x,y ' list used by the Polygon and Polyline Points
 * attributes, and an empty array yields an empty string.
 */
using Dial.PhotometrySuite.Gfx.Interface;
using System.Text;

namespace Dial.PhotometrySuite.Gfx.Xaml;

internal static class PointExtension
{
    public static string Transform(this Point2D[] points)
    {
        StringBuilder builder = new();
        for (int i = 0; i < points.Length; i++)
        {
            // No format provider is given, so the current culture formats each coordinate.
            builder.Append(string.Format("{0},{1} ", points[i].X, points[i].Y));
        }
        return builder.ToString();
    }
}
