using Dial.PhotometrySuite.Gfx.Interface;

namespace Dial.PhotometrySuite.Gfx.Svg;

/// <summary>
/// A clip region of the definitions, referred to by clip-path="url(#Id)", in the picture's
/// coordinates. Rectangles, circles and polygons give their outline; any other shape gives an
/// empty region, which hides the clipped shape (as in the bitmap back end).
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
        string outline;
        switch (Shape)
        {
            case IRectangle r:
                outline = $"<rect x=\"{SvgFormat.Number(Math.Min(r.X, r.X + r.Width))}\" y=\"{SvgFormat.Number(Math.Min(r.Y, r.Y + r.Height))}\"" +
                          $" width=\"{SvgFormat.Number(Math.Abs(r.Width))}\" height=\"{SvgFormat.Number(Math.Abs(r.Height))}\" />";
                break;
            case ICircle c:
                outline = $"<circle cx=\"{SvgFormat.Number(c.X)}\" cy=\"{SvgFormat.Number(c.Y)}\" r=\"{SvgFormat.Number(c.Radius)}\" />";
                break;
            case IPolygon p:
                outline = $"<polygon points=\"{SvgFormat.Points(p.Points)}\" />";
                break;
            default:
                outline = string.Empty;
                break;
        }
        return $"<clipPath id=\"{SvgFormat.Escape(Id)}\">{outline}</clipPath>";
    }
}
