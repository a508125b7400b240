namespace Dial.PhotometrySuite.Gfx.Interface;

/// <summary>
/// Direction in which a linear gradient runs.
/// </summary>
public enum GradientOrientation
{
    Horizontal = 0
}
