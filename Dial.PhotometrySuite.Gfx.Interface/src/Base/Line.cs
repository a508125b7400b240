namespace Dial.PhotometrySuite.Gfx.Interface.Base;

/// <summary>
/// A straight line from (X1, Y1) to (X2, Y2), drawn with StrokeStyle.
/// </summary>
public abstract class Line : ILine
{
    protected Line(Point2D start, Point2D target, IStrokeStyle strokeStyle, IClipPath clipPath = null)
        : this(start.X, start.Y, target.X, target.Y, strokeStyle, clipPath)
    {
    }

    protected Line(double x1, double y1, double x2, double y2, IStrokeStyle strokeStyle, IClipPath clipPath = null)
    {
        X1 = x1;
        Y1 = y1;
        X2 = x2;
        Y2 = y2;
        StrokeStyle = strokeStyle;
        ClipPath = clipPath;
    }

    public double X1 { get; }

    public double Y1 { get; }

    public double X2 { get; }

    public double Y2 { get; }

    public IStrokeStyle StrokeStyle { get; }

    public IClipPath ClipPath { get; set; }

    public abstract void Draw(IGfxDevice gfx);

    /// <summary>
    /// The shape's markup where its back end has one to give; null otherwise.
    /// </summary>
    public virtual object Transform() => null;
}
