namespace Dial.PhotometrySuite.Gfx.Interface;

/// <summary>
/// A width and height in whole pixels.
/// </summary>
public class Size2D
{
    public Size2D(int width, int height)
    {
        Width = width;
        Height = height;
    }

    public int Width { get; }

    public int Height { get; }
}
