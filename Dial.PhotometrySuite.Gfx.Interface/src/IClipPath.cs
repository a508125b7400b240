namespace Dial.PhotometrySuite.Gfx.Interface;

/// <summary>
/// A named clip region: a shape keeps only what lies inside Shape (a rectangle, polygon or
/// circle).
/// </summary>
public interface IClipPath : INonDrawable
{
    string Id { get; }

    INonDrawable Shape { get; }
}
