namespace Dial.PhotometrySuite.Gfx.Interface;

/// <summary>
/// A closed outline through Points.
/// </summary>
public interface IPolygon : IDrawable
{
    Point2D[] Points { get; }
}
