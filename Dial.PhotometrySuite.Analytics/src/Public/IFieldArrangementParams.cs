/*
 * Settable inputs for a field arrangement: field and luminaire dimensions, suspension, the two
 * rotations in degrees, origin and the maximum luminaire count.
 */
using Dial.PhotometrySuite.Core.MathFunctions;

namespace Dial.PhotometrySuite.Analytics.Public
{
    public interface IFieldArrangementParams
    {
        double Length { get; set; }
        double Width { get; set; }
        double LumLength { get; set; }
        double LumWidth { get; set; }
        double LumHeight { get; set; }
        double Suspension { get; set; }
        double FieldRotationInDegree { get; set; }
        double LumRotationInDegree { get; set; }
        Point3D Origin { get; set; }
        int MaxCountOfLuminaires { get; set; }
    }
}
