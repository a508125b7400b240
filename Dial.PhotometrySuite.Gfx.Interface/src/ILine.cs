namespace Dial.PhotometrySuite.Gfx.Interface;

/// <summary>
/// A straight line between two points.
/// </summary>
public interface ILine : IDrawable
{
}
