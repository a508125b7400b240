namespace Dial.PhotometrySuite.Gfx.Interface;

/// <summary>
/// A text placed at X, Y.
/// </summary>
public interface IText : IDrawable
{
    double X { get; }

    double Y { get; }
}
