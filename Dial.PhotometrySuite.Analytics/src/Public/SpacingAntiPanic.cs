/*
 * Mutable set of anti-panic spacing distances; the trailing comments give each property its short
 * symbol (dA-A, dA-B, dT-B, dT-T), and the constructor stores values unchecked.
 */
namespace Dial.PhotometrySuite.Analytics.Public;
public struct SpacingAntiPanic
{
    public double DistanceAxialAxial { get; set; }  // dA-A
    public double DistanceBorderAxial { get; set; } // dA-B
    public double DistanceBorderTransverse { get; set; } // dT-B
    public double DistanceTransverseTransverse { get; set; } // dT-T

    public SpacingAntiPanic(double distanceAxialAxial, double distanceBorderAxial,
        double distanceBorderTransverse, double distanceTransverseTransverse)
    {
        DistanceAxialAxial = distanceAxialAxial;
        DistanceBorderAxial = distanceBorderAxial;
        DistanceBorderTransverse = distanceBorderTransverse;
        DistanceTransverseTransverse = distanceTransverseTransverse;
    }

}
