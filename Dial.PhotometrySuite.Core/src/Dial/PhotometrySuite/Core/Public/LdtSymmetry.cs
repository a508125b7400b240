/*
 * Eulumdat symmetry codes 0 to 4; each later name is an alias that compares equal to its target
 * code.
 */
namespace Dial.PhotometrySuite.Core.Public;

public enum LdtSymmetry
{
    None = 0,
    Rotation = 1,
    C0C180 = 2,
    C90C270 = 3,
    C0C90 = 4,

    // Names the callers use for the codes above.
    NoSymmetry = None,
    S_Z = None,
    VerticalAxis = Rotation,
    SymmetricAboutVerticalAxis = Rotation,
    CAxial = Rotation,
    RotAboutOneAxisAnd180DegreeSym = Rotation,
    C0AxisCords = C0C180,
    C90C270PlaneCords = C90C270,
    C90AxisCords = C0C90,
    RotAboutBothAxis = C0C90,
    IsoRectangularAndCAxial = C0C90,
    SymmetryC0C180PlaneC90C270 = C0C90,
    OneC0 = None
}
