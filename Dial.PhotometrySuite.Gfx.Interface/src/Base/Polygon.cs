namespace Dial.PhotometrySuite.Gfx.Interface.Base;

/// <summary>
/// A closed outline through Points, filled and stroked by StrokeAndFillStyle. A polygon that only
/// outlines a clip path may have no style.
/// </summary>
public abstract class Polygon : IPolygon
{
    protected Polygon(Point2D[] points, IStrokeAndFillStyle strokeAndFillStyle, IClipPath clipPath = null)
    {
        Points = points;
        StrokeAndFillStyle = strokeAndFillStyle;
        ClipPath = clipPath;
    }

    public Point2D[] Points { get; }

    public IStrokeAndFillStyle StrokeAndFillStyle { get; }

    public IClipPath ClipPath { get; set; }

    public abstract void Draw(IGfxDevice gfx);

    /// <summary>
    /// The shape's markup where its back end has one to give; null otherwise.
    /// </summary>
    public virtual object Transform() => null;
}
