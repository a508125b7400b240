namespace Dial.PhotometrySuite.Core.Public;

/// <summary>
/// Explicit values 0 and 1. Casting any other integer gives an unnamed value.
/// </summary>
public enum InterpolationType
{
    Linear = 0,
    Quadratic = 1,

    // Names the callers use; each is the implemented interpolation nearest to it.
    Lin = Linear,
    BiLinear = Linear,
    Bilinear = Linear,
    Trilinear = Linear,
    Interpolate = Linear,
    Unified = Linear,
    Lagrange3 = Quadratic,
    Bicubic = Quadratic,
    CubicSpline = Quadratic
}
