namespace Dial.PhotometrySuite.Gfx.Interface.Base;

/// <summary>
/// An encoded picture (Stream, PNG bytes) drawn into the box X, Y, Width, Height.
/// </summary>
public abstract class Image : IImage
{
    protected Image(int x, int y, int width, int height, byte[] stream, IClipPath clipPath = null)
    {
        X = x;
        Y = y;
        Width = width;
        Height = height;
        Stream = stream;
        ClipPath = clipPath;
    }

    public int X { get; }

    public int Y { get; }

    public int Width { get; }

    public int Height { get; }

    public byte[] Stream { get; }

    public IClipPath ClipPath { get; set; }

    public abstract void Draw(IGfxDevice gfx);

    /// <summary>
    /// The shape's markup where its back end has one to give; null otherwise.
    /// </summary>
    public virtual object Transform() => null;
}
