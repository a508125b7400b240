namespace Dial.PhotometrySuite.Gfx.Interface.Base;

/// <summary>
/// An open line through Points, drawn with StrokeStyle.
/// </summary>
public abstract class Polyline : IPolyline
{
    protected Polyline(Point2D[] points, IStrokeStyle strokeStyle, IClipPath clipPath = null)
    {
        Points = points;
        StrokeStyle = strokeStyle;
        ClipPath = clipPath;
    }

    public Point2D[] Points { get; }

    public IStrokeStyle StrokeStyle { get; }

    public IClipPath ClipPath { get; set; }

    public abstract void Draw(IGfxDevice gfx);

    /// <summary>
    /// The shape's markup where its back end has one to give; null otherwise.
    /// </summary>
    public virtual object Transform() => null;
}
