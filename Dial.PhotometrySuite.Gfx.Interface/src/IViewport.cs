namespace Dial.PhotometrySuite.Gfx.Interface;

/// <summary>
/// A picture: its view box, its render size, the shapes drawn in order (Childrens) and the
/// gradients and clip paths they refer to (Definitions). Transform renders it in its back end's
/// form (SKBitmap, or the XAML or SVG text).
/// </summary>
public interface IViewport
{
    double ViewBoxX { get; set; }

    double ViewBoxY { get; set; }

    double ViewBoxWidth { get; set; }

    double ViewBoxHeight { get; set; }

    double RenderWidth { get; set; }

    double RenderHeight { get; set; }

    RenderingUnit UnitForRendering { get; set; }

    ICollection<IDrawable> Childrens { get; set; }

    ICollection<INonDrawable> Definitions { get; set; }

    /// <summary>
    /// A font size in points as pixels at 96 dpi.
    /// </summary>
    int PtToPx(double fontSizeInPt);

    object Transform();
}
