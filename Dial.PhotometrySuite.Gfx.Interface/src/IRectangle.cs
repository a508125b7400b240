namespace Dial.PhotometrySuite.Gfx.Interface;

/// <summary>
/// A rectangle given by its top-left corner and size.
/// </summary>
public interface IRectangle : IDrawable
{
    double X { get; }

    double Y { get; }

    double Width { get; }

    double Height { get; }
}
