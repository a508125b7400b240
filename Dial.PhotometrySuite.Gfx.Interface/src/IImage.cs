namespace Dial.PhotometrySuite.Gfx.Interface;

/// <summary>
/// An encoded picture (PNG) drawn into a box; it may be clipped.
/// </summary>
public interface IImage : IDrawable
{
    IClipPath ClipPath { get; set; }
}
