using Dial.PhotometrySuite.Gfx.Interface;
using System.Globalization;
using System.Linq;

namespace Dial.PhotometrySuite.Gfx.Xaml;

/// <summary>
/// A clip region written into Canvas.Resources as a geometry under x:Key Id; a clipped shape
/// refers to it by Clip='{StaticResource Id}'. Rectangles, circles and polygons give their
/// outline; any other shape gives an empty geometry, which hides the clipped shape (as in the
/// bitmap back end).
/// </summary>
public class ClipPath : IClipPath
{
    public ClipPath(string id, INonDrawable shape)
    {
        Id = id;
        Shape = shape;
    }

    public string Id { get; }

    public INonDrawable Shape { get; }

    public object Transform()
    {
        switch (Shape)
        {
            case IRectangle rectangle:
                return string.Format(CultureInfo.InvariantCulture, "<RectangleGeometry x:Key='{0}' Rect='{1},{2},{3},{4}' />",
                    Id, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
            case ICircle circle:
                return string.Format(CultureInfo.InvariantCulture, "<EllipseGeometry x:Key='{0}' Center='{1},{2}' RadiusX='{3}' RadiusY='{3}' />",
                    Id, circle.X, circle.Y, circle.Radius);
            case IPolygon polygon when polygon.Points.Length > 0:
                var figure = "M " + string.Join(" L ", polygon.Points.Select(p => string.Format(CultureInfo.InvariantCulture, "{0},{1}", p.X, p.Y))) + " Z";
                return string.Format(CultureInfo.InvariantCulture, "<PathGeometry x:Key='{0}' Figures='{1}' />", Id, figure);
            default:
                return string.Format(CultureInfo.InvariantCulture, "<PathGeometry x:Key='{0}' />", Id);
        }
    }
}
