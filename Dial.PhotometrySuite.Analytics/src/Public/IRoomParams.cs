/*
 * Mutable parameter set describing a room: dimensions, border areas, workplane height, origin,
 * ceiling, wall and floor reflectances, and a floor flag. Every property is both readable and
 * writable.
 */
using Dial.PhotometrySuite.Core.MathFunctions;

namespace Dial.PhotometrySuite.Analytics.Public
{
    public interface IRoomParams
    {
        double Length { get; set; }
        double Width { get; set; }
        double Height { get; set; }
        double BorderAreaLength { get; set; }
        double BorderAreaWidth { get; set; }
        double WorkplaneHeight { get; set; }
        double RhoCeiling { get; set; }
        double RhoWalls { get; set; }
        double RhoFloor { get; set; }
        Point3D Origin { get; set; }
        bool UseRhoEffectiveForFloor { get; set; }

    }
}
