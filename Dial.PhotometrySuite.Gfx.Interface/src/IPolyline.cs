namespace Dial.PhotometrySuite.Gfx.Interface;

/// <summary>
/// An open line through Points.
/// </summary>
public interface IPolyline : IDrawable
{
}
