/*
 * Renders a closed shape from a point list as a XAML Polygon with stroke and fill attributes,
 * taking the point text from PointExtension.
 */
using Dial.PhotometrySuite.Gfx.Interface;
using System.Text;

namespace Dial.PhotometrySuite.Gfx.Xaml;

public class Polygon : Interface.Base.Polygon
{
    public Polygon(Point2D[] points, IStrokeAndFillStyle strokeAndFillStyle, IClipPath clipPath = null) : base(points, strokeAndFillStyle, clipPath) { }

    /// <summary>
    /// Returns only the bare points, without style attributes. Draw, by contrast, appends to the
    /// device and adds stroke and fill.
    /// </summary>
    public override object Transform()
    {
        return string.Format("<Polygon Points='{0}' />", Points.Transform());
    }

    public override void Draw(IGfxDevice gfx)
    {
        ((StringBuilder)gfx.Device).AppendLine(string.Format("<Polygon Points='{0}' {1}/>", Points.Transform(), StrokeAndFillStyle.Transform()));
    }
}
