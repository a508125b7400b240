namespace Dial.PhotometrySuite.Gfx.Interface.Base;

/// <summary>
/// A circle given by its centre and radius, filled and stroked by StrokeAndFillStyle. A circle
/// that only outlines a clip path may have no style.
/// </summary>
public abstract class Circle : ICircle
{
    protected Circle(Point2D p, double radius, IStrokeAndFillStyle strokeAndFill, IClipPath clipPath = null)
        : this(p.X, p.Y, radius, strokeAndFill, clipPath)
    {
    }

    protected Circle(double x, double y, double radius, IStrokeAndFillStyle strokeAndFill, IClipPath clipPath = null)
    {
        X = x;
        Y = y;
        Radius = radius;
        StrokeAndFillStyle = strokeAndFill;
        ClipPath = clipPath;
    }

    public double X { get; }

    public double Y { get; }

    public double Radius { get; }

    public IStrokeAndFillStyle StrokeAndFillStyle { get; }

    public IClipPath ClipPath { get; set; }

    public abstract void Draw(IGfxDevice gfx);

    /// <summary>
    /// The shape's markup where its back end has one to give; null otherwise.
    /// </summary>
    public virtual object Transform() => null;
}
