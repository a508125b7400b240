/*
 * Builds the shapes, styles and viewport of one drawing back end and turns a finished picture into
 * file bytes. Every shape, viewport, gradient and clip-path method switches on the format fixed at
 * construction: Svg and Xaml each get their own class, and the default branch (Png and Bmp) gets
 * the bitmap class. Stroke styles, fill styles and dash arrays come from the XAML classes whatever
 * the format. SaveToByteArray casts the wrapped picture to string for Svg and Xaml and to SKBitmap
 * otherwise, so it only works on a picture rendered by a viewport of the same format.
 */
using System.Text;
using Dial.PhotometrySuite.Core.DataInterface;
using Dial.PhotometrySuite.Gfx.Interface;
using SkiaSharp;
using Bitmap = Dial.PhotometrySuite.Gfx.Bitmap;
using Svg = Dial.PhotometrySuite.Gfx.Svg;
using Xaml = Dial.PhotometrySuite.Gfx.Xaml;

namespace Dial.PhotometrySuite.Gfx.Factory;

/// <summary>
/// Makes the viewport, shapes and styles of one back end, chosen by the format: the bitmap back
/// end (SkiaSharp) for PNG and BMP, the XAML back end, or the SVG back end. What a back end lacks
/// comes from another: the bitmap and SVG back ends draw with the XAML back end's style classes
/// (they read only the style's values), and every back end has its own clip path and gradient.
/// </summary>
public class GfxFactory
{
    /// <summary>
    /// Set once in the constructor and read by every switch below, so one factory only makes
    /// objects for one back end; a second format needs a second factory.
    /// </summary>
    private readonly GfxFormat _format;

    public GfxFactory(GfxFormat format)
    {
        _format = format;
    }

    public IViewport Viewport(double viewBoxWidth, double viewBoxHeight, double renderWidth, double renderHeight,
        RenderingUnit unit, double viewBoxX = 0, double viewBoxY = 0)
    {
        // The SVG and bitmap viewports take the unit as a constructor argument, while the XAML
        // viewport gets it through UnitForRendering after construction; a new back end must be
        // given the unit one way or the other.
        switch (_format)
        {
            case GfxFormat.Svg:
                return new Svg.Viewport(viewBoxX, viewBoxY, viewBoxWidth, viewBoxHeight, renderWidth, renderHeight, unit);
            case GfxFormat.Xaml:
                return new Xaml.Viewport(viewBoxX, viewBoxY, viewBoxWidth, viewBoxHeight, renderWidth, renderHeight)
                {
                    UnitForRendering = unit
                };
            // Png and Bmp share this branch because the bitmap viewport is the same for both; only
            // SaveToByteArray later tells the two apart.
            default:
                return new Bitmap.Viewport(viewBoxX, viewBoxY, viewBoxWidth, viewBoxHeight, renderWidth, renderHeight, unit);
        }
    }

    /// <summary>
    /// No switch here: the same style class is returned for every format, so switching a factory's
    /// format does not change the style objects a caller builds.
    /// </summary>
    public IStrokeStyle StrokeStyle(double width, DialColorWrapper strokeColor)
    {
        return new Xaml.StrokeStyle(width, strokeColor);
    }

    public IStrokeStyle StrokeStyle(double width, DialColorWrapper strokeColor, IDashArray dashArray)
    {
        return new Xaml.StrokeStyle(width, strokeColor, dashArray);
    }

    public IStrokeAndFillStyle StrokeAndFillStyle(double width, DialColorWrapper strokeColor, DialColorWrapper fillColor)
    {
        return new Xaml.StrokeAndFillStyle(width, strokeColor, fillColor);
    }

    public IStrokeAndFillStyle StrokeAndFillStyle(double width, DialColorWrapper strokeColor, ILinearGradient gradient)
    {
        return new Xaml.StrokeAndFillStyle(width, strokeColor, gradient);
    }

    /// <summary>
    /// IDashArray exposes setters for Solid and Gap, so a pattern made here can be filled in
    /// afterwards.
    /// </summary>
    public IDashArray DashArray()
    {
        return new Xaml.DashArray();
    }

    public IDashArray DashArray(double solid, double gap)
    {
        return new Xaml.DashArray(solid, gap);
    }

    /// <summary>
    /// Unlike the styles, a gradient has one class per back end, so it has to come from a factory
    /// of the same format as the viewport that uses it.
    /// </summary>
    public ILinearGradient LinearGradient(string id, IList<Tuple<DialColorWrapper, int>> steps)
    {
        switch (_format)
        {
            case GfxFormat.Svg:
                return new Svg.LinearGradient(id, steps);
            case GfxFormat.Xaml:
                return new Xaml.LinearGradient(id, steps);
            default:
                return new Bitmap.LinearGradient(id, steps);
        }
    }

    /// <summary>
    /// The outline is typically a shape made by this factory without a style, such as a Polygon
    /// with no strokeAndFillStyle, so its back end matches the clip path's.
    /// </summary>
    public IClipPath ClipPath(string id, INonDrawable shape)
    {
        switch (_format)
        {
            case GfxFormat.Svg:
                return new Svg.ClipPath(id, shape);
            case GfxFormat.Xaml:
                return new Xaml.ClipPath(id, shape);
            default:
                return new Bitmap.ClipPath(id, shape);
        }
    }

    public ILine Line(Point2D start, Point2D target, IStrokeStyle strokeStyle, IClipPath clipPath = null)
    {
        switch (_format)
        {
            case GfxFormat.Svg:
                return new Svg.Line(start, target, strokeStyle, clipPath);
            case GfxFormat.Xaml:
                return new Xaml.Line(start, target, strokeStyle, clipPath);
            default:
                return new Bitmap.Line(start, target, strokeStyle, clipPath);
        }
    }

    public ILine Line(double x1, double y1, double x2, double y2, IStrokeStyle strokeStyle, IClipPath clipPath = null)
    {
        switch (_format)
        {
            case GfxFormat.Svg:
                return new Svg.Line(x1, y1, x2, y2, strokeStyle, clipPath);
            case GfxFormat.Xaml:
                return new Xaml.Line(x1, y1, x2, y2, strokeStyle, clipPath);
            default:
                return new Bitmap.Line(x1, y1, x2, y2, strokeStyle, clipPath);
        }
    }

    public IPolyline Polyline(Point2D[] points, IStrokeStyle strokeStyle, IClipPath clipPath = null)
    {
        switch (_format)
        {
            case GfxFormat.Svg:
                return new Svg.Polyline(points, strokeStyle, clipPath);
            case GfxFormat.Xaml:
                return new Xaml.Polyline(points, strokeStyle, clipPath);
            default:
                return new Bitmap.Polyline(points, strokeStyle, clipPath);
        }
    }

    /// <summary>
    /// Without a style the polygon serves as the outline of a clip path.
    /// </summary>
    public IPolygon Polygon(Point2D[] points, IStrokeAndFillStyle strokeAndFillStyle = null, IClipPath clipPath = null)
    {
        switch (_format)
        {
            case GfxFormat.Svg:
                return new Svg.Polygon(points, strokeAndFillStyle, clipPath);
            case GfxFormat.Xaml:
                return new Xaml.Polygon(points, strokeAndFillStyle, clipPath);
            default:
                return new Bitmap.Polygon(points, strokeAndFillStyle, clipPath);
        }
    }

    public ICircle Circle(Point2D centerPos, double radius, IStrokeAndFillStyle strokeAndFillStyle, IClipPath clipPath = null)
    {
        switch (_format)
        {
            case GfxFormat.Svg:
                return new Svg.Circle(centerPos, radius, strokeAndFillStyle, clipPath);
            case GfxFormat.Xaml:
                return new Xaml.Circle(centerPos, radius, strokeAndFillStyle, clipPath);
            default:
                return new Bitmap.Circle(centerPos, radius, strokeAndFillStyle, clipPath);
        }
    }

    public ICircle Circle(double x, double y, double radius, IStrokeAndFillStyle strokeAndFillStyle, IClipPath clipPath = null)
    {
        switch (_format)
        {
            case GfxFormat.Svg:
                return new Svg.Circle(x, y, radius, strokeAndFillStyle, clipPath);
            case GfxFormat.Xaml:
                return new Xaml.Circle(x, y, radius, strokeAndFillStyle, clipPath);
            default:
                return new Bitmap.Circle(x, y, radius, strokeAndFillStyle, clipPath);
        }
    }

    public IRectangle Rectangle(Point2D position, Size2D size, IStrokeAndFillStyle strokeAndFillStyle, IClipPath clipPath = null)
    {
        // Unpacks the point and size and delegates, so the format switch for rectangles lives only
        // in the numeric overload below.
        return Rectangle(position.X, position.Y, size.Width, size.Height, strokeAndFillStyle, clipPath);
    }

    public IRectangle Rectangle(double x, double y, double width, double height, IStrokeAndFillStyle strokeAndFillStyle,
        IClipPath clipPath = null)
    {
        switch (_format)
        {
            case GfxFormat.Svg:
                return new Svg.Rectangle(x, y, width, height, strokeAndFillStyle, clipPath);
            case GfxFormat.Xaml:
                return new Xaml.Rectangle(x, y, width, height, strokeAndFillStyle, clipPath);
            default:
                return new Bitmap.Rectangle(x, y, width, height, strokeAndFillStyle, clipPath);
        }
    }

    /// <summary>
    /// Unlike the other shapes, the box here is in whole numbers, and the bytes are handed on
    /// unchanged as an already encoded picture.
    /// </summary>
    public IImage Image(int x, int y, int width, int height, byte[] stream, IClipPath clipPath = null)
    {
        switch (_format)
        {
            case GfxFormat.Svg:
                return new Svg.Image(x, y, width, height, stream, clipPath);
            case GfxFormat.Xaml:
                return new Xaml.Image(x, y, width, height, stream, clipPath);
            default:
                return new Bitmap.Image(x, y, width, height, stream, clipPath);
        }
    }

    /// <summary>
    /// A text in a box textBoxWidth wide; height 0 makes it as high as the text, another height
    /// makes it a table cell. The sixth argument turns the text by 90 degrees (vertical labels).
    /// </summary>
    public IText Text(string content, double x, double y, double textBoxWidth, TextStyle textStyle, bool isRichText = false,
        IClipPath clipPath = null, double height = 0)
    {
        // The height parameter comes last in this signature so it can default to 0, but it is
        // passed fifth, after textBoxWidth, to each back end's constructor.
        switch (_format)
        {
            case GfxFormat.Svg:
                return new Svg.Text(content, x, y, textBoxWidth, height, textStyle, isRichText, clipPath);
            case GfxFormat.Xaml:
                return new Xaml.Text(content, x, y, textBoxWidth, height, textStyle, isRichText, clipPath);
            default:
                return new Bitmap.Text(content, x, y, textBoxWidth, height, textStyle, isRichText, clipPath);
        }
    }

    /// <summary>
    /// The picture as the bytes of a file of this factory's format: PNG or BMP from the bitmap,
    /// UTF-8 text (without byte order mark) for SVG and XAML.
    /// </summary>
    public byte[] SaveToByteArray(IBitmapWrapper bitmap)
    {
        switch (_format)
        {
            case GfxFormat.Svg:
            case GfxFormat.Xaml:
                // The cast to string holds only for a picture rendered by an SVG or XAML viewport;
                // an SKBitmap here raises InvalidCastException. Passing false to UTF8Encoding is
                // what keeps the byte order mark out.
                return new UTF8Encoding(false).GetBytes((string)bitmap.WrappedBitmap);
            case GfxFormat.Bmp:
                // The bitmap's pixels are read back as unpremultiplied BGRA and written as an
                // uncompressed 32-bit file, so the output size is 54 bytes plus four bytes per
                // pixel. For example, a 100 by 50 picture gives 54 + 20000 = 20054 bytes.
                return BmpEncoder.Encode((SKBitmap)bitmap.WrappedBitmap);
            // Png is the only enum value left for this branch. PNG is lossless, so the quality
            // value of 100 does not lower the picture's fidelity.
            default:
                using (var image = SKImage.FromBitmap((SKBitmap)bitmap.WrappedBitmap))
                using (var data = image.Encode(SKEncodedImageFormat.Png, 100))
                {
                    // ToArray copies the encoded bytes out before the using blocks dispose data
                    // and image, so the returned array stays valid after they are freed.
                    return data.ToArray();
                }
        }
    }
}
