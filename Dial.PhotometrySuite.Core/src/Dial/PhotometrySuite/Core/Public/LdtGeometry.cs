/*
 * Eulumdat luminaire geometry codes; zero marks an undefined geometry.
 */
namespace Dial.PhotometrySuite.Core.Public;

public enum LdtGeometry
{
    Undefined = 0,
    PointShapeSymmetric = 1,
    LineShape = 2,
    PointShapeNonSymmetric = 3
}
