namespace Dial.PhotometrySuite.Core.Public;

/// <summary>
/// Explicit values 0 and 1. Casting any other integer gives an unnamed value.
/// </summary>
public enum InterpolationType
{
    Linear = 0,
    Quadratic = 1
}
