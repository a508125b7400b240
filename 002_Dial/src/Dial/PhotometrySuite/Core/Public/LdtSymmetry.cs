namespace Dial.PhotometrySuite.Core.Public;

/// <summary>
/// Values follow the Eulumdat symmetry indicator codes 0 to 4.
/// </summary>
public enum LdtSymmetry
{
    None = 0,
    Rotation = 1,
    C0C180 = 2,
    C90C270 = 3,
    C0C90 = 4
}
