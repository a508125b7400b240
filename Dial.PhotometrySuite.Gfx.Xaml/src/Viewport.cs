/*
 * Assembles a complete XAML document: a UserControl holding a clipped Canvas sized by the view
 * box. The canvas resources receive each non-null definition's Transform output, and its body
 * receives every child's Draw output through a GfxDevice wrapping the same StringBuilder.
 * Definitions are written before children, so StaticResource references in the shapes find brushes
 * declared above them.
 */
using Dial.PhotometrySuite.Gfx.Interface;
using Dial.PhotometrySuite.Core.DataInterface;
using System.Text;

namespace Dial.PhotometrySuite.Gfx.Xaml;

public class Viewport : IViewport
{
    /// <summary>
    /// The defaults are a 500 by 500 view box at the origin, rendered at 500 by 500 pixels, with
    /// empty child and definition lists.
    /// </summary>
    public Viewport()
    {
        ViewBoxX = 0;
        ViewBoxY = 0;
        ViewBoxWidth = 500;
        ViewBoxHeight = 500;
        RenderWidth = 500;
        RenderHeight = 500;
        UnitForRendering = RenderingUnit.Pixels;

        Childrens = new List<IDrawable>();
        Definitions = new List<INonDrawable>();
    }

    public Viewport(double viewBoxX, double viewBoxY, double viewBoxWidth, double viewBoxHeight, double renderWidth, double renderHeight)
    {
        ViewBoxX = viewBoxX;
        ViewBoxY = viewBoxY;
        ViewBoxWidth = viewBoxWidth;
        ViewBoxHeight = viewBoxHeight;
        RenderWidth = renderWidth;
        RenderHeight = renderHeight;
        UnitForRendering = RenderingUnit.Pixels;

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
    /// This shares the conversion in Text, so 12 pt gives 16 px.
    /// </summary>
    public int PtToPx(double fontSizeInPt)
    {
        return Text.TransformFontHeightToPixels(fontSizeInPt);
    }

    public object Transform()
    {
        StringBuilder builder = new();
        // The device wraps the same builder that the lines below write to, so child markup lands
        // between the header and the closing tags. The int casts truncate fractional view box
        // values.
        GfxDevice device = new(builder, (int)ViewBoxX, (int)ViewBoxY, (int)ViewBoxHeight, (int)ViewBoxWidth);
        builder.AppendLine("<?xml version='1.0' encoding='utf-8'?>");
        builder.AppendLine("<UserControl xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'\nxmlns:x='http://schemas.microsoft.com/winfx/2006/xaml'>");
        // The canvas size comes from the view box, not from RenderWidth or RenderHeight, and
        // ClipToBounds hides anything drawn outside it.
        builder.AppendLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "<Canvas SnapsToDevicePixels='True' ClipToBounds='True' Width='{0}' Height='{1}'>", ViewBoxWidth, ViewBoxHeight));
        builder.AppendLine("<Canvas.Resources>");
        // Null entries are skipped, and each definition's Transform result is written through
        // ToString, one per line.
        foreach (var definition in Definitions.Where(def => def != null))
        {
            builder.AppendLine(definition.Transform().ToString());
        }
        builder.AppendLine("</Canvas.Resources>");
        // Children append in collection order, so later items draw on top of earlier ones.
        foreach (var item in Childrens)
        {
            item.Draw(device);
        }

        // Closes the canvas and the control without a trailing newline, and the whole document is
        // returned as one string.
        builder.Append("</Canvas>\n</UserControl>");
        return builder.ToString();
    }
}
