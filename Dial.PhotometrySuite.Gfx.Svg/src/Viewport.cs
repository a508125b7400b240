using Dial.PhotometrySuite.Gfx.Interface;
using System.Text;

namespace Dial.PhotometrySuite.Gfx.Svg;

/// <summary>
/// An SVG 1.1 document: the render size as width and height, the view box as viewBox (what lies
/// outside it is cut off), the definitions in defs, then the children in order, later ones
/// painting over earlier ones.
/// </summary>
public class Viewport : IViewport
{
    public Viewport(double viewBoxX, double viewBoxY, double viewBoxWidth, double viewBoxHeight,
        double renderWidth, double renderHeight, RenderingUnit unit)
    {
        ViewBoxX = viewBoxX;
        ViewBoxY = viewBoxY;
        ViewBoxWidth = viewBoxWidth;
        ViewBoxHeight = viewBoxHeight;
        RenderWidth = renderWidth;
        RenderHeight = renderHeight;
        UnitForRendering = unit;
        Childrens = new List<IDrawable>();
        Definitions = new List<INonDrawable>();
    }

    public double ViewBoxX { get; set; }

    public double ViewBoxY { get; set; }

    public double ViewBoxWidth { get; set; }

    public double ViewBoxHeight { get; set; }

    public double RenderWidth { get; set; }

    public double RenderHeight { get; set; }

    public RenderingUnit UnitForRendering { get; set; }

    public ICollection<IDrawable> Childrens { get; set; }

    public ICollection<INonDrawable> Definitions { get; set; }

    /// <summary>
    /// 96 pixels per inch, 72 points per inch, truncated (12 pt gives 16 px), as the other back
    /// ends count.
    /// </summary>
    public int PtToPx(double fontSizeInPt)
    {
        return (int)(fontSizeInPt * 96 / 72);
    }

    /// <summary>
    /// The whole document as a string. Definitions without an SVG form (a null Transform) are left
    /// out.
    /// </summary>
    public object Transform()
    {
        var builder = new StringBuilder();
        var device = new GfxDevice(builder, (int)ViewBoxX, (int)ViewBoxY, (int)ViewBoxWidth, (int)ViewBoxHeight);
        builder.AppendLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
        builder.AppendLine("<svg xmlns=\"http://www.w3.org/2000/svg\" xmlns:xlink=\"http://www.w3.org/1999/xlink\" version=\"1.1\"" +
                           $" width=\"{SvgFormat.Number(RenderWidth)}\" height=\"{SvgFormat.Number(RenderHeight)}\"" +
                           $" viewBox=\"{SvgFormat.Number(ViewBoxX)} {SvgFormat.Number(ViewBoxY)} {SvgFormat.Number(ViewBoxWidth)} {SvgFormat.Number(ViewBoxHeight)}\">");
        builder.AppendLine("<defs>");
        foreach (var definition in Definitions)
        {
            var markup = definition?.Transform();
            if (markup != null)
                builder.AppendLine(markup.ToString());
        }
        builder.AppendLine("</defs>");
        foreach (var child in Childrens)
        {
            child.Draw(device);
        }
        builder.Append("</svg>");
        return builder.ToString();
    }
}
