/*
 * Describes a grid of points with one value per point, sized by counts, lengths and spacings in X
 * and Y, which can return a deep copy or a version rotated by 90 degrees.
 */
using Dial.PhotometrySuite.Core.MathFunctions;

namespace Dial.PhotometrySuite.Core.Public;

public interface ICalculationGrid
{
    int XCount { get; }
    int YCount { get; }
    double XLength { get; }
    double YLength { get; }
    double DistanceInX { get; }
    double DistanceInY { get; }
    double[] Values { get; }
    Vector3D[] Points { get; }
    ICalculationGrid DeepCopy();
    ICalculationGrid Rotate90Degrees();
}
