namespace Dial.PhotometrySuite.Gfx.Interface.Base;

/// <summary>
/// A rectangle given by its top-left corner and size, filled and stroked by StrokeAndFillStyle.
/// </summary>
public abstract class Rectangle : IRectangle
{
    protected Rectangle(Point2D p, double width, double height, IStrokeAndFillStyle strokeAndFillStyle, IClipPath clipPath = null)
        : this(p.X, p.Y, width, height, strokeAndFillStyle, clipPath)
    {
    }

    protected Rectangle(double x, double y, double width, double height, IStrokeAndFillStyle strokeAndFillStyle, IClipPath clipPath = null)
    {
        X = x;
        Y = y;
        Width = width;
        Height = height;
        StrokeAndFillStyle = strokeAndFillStyle;
        ClipPath = clipPath;
    }

    public double X { get; }

    public double Y { get; }

    public double Width { get; }

    public double Height { get; }

    public IStrokeAndFillStyle StrokeAndFillStyle { get; }

    public IClipPath ClipPath { get; set; }

    public abstract void Draw(IGfxDevice gfx);

    /// <summary>
    /// The shape's markup where its back end has one to give; null otherwise.
    /// </summary>
    public virtual object Transform() => null;
}
