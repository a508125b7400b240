namespace Dial.PhotometrySuite.Gfx.Interface;

/// <summary>
/// The unit of a viewport's render size.
/// </summary>
public enum RenderingUnit
{
    Pixels = 0,

    // Name the bitmap back end uses for the value above.
    pixel = Pixels
}
