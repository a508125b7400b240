/*
 * Immutable set of emergency lighting distances: a light-point height plus axial-axial,
 * border-axial, border-transverse and transverse-transverse spacings, stored without range checks.
 */
namespace Dial.PhotometrySuite.Analytics.Public;

/// <summary>
/// All properties are get-only and set in the constructor, so a default instance has all five
/// values zero.
/// </summary>
public readonly struct EmergencyDistances
{
    public EmergencyDistances(double lightPointHeight,
                              double distanceAxialAxial,
                              double distanceBorderAxial,
                              double distanceBorderTransverse,
                              double distanceTransverseTransverse)
    {
        LightPointHeight = lightPointHeight;
        DistanceAxialAxial = distanceAxialAxial;
        DistanceBorderAxial = distanceBorderAxial;
        DistanceBorderTransverse = distanceBorderTransverse;
        DistanceTransverseTransverse = distanceTransverseTransverse;
    }

    public double LightPointHeight { get; }
    public double DistanceAxialAxial { get; }
    public double DistanceBorderAxial { get; }
    public double DistanceBorderTransverse { get; }
    public double DistanceTransverseTransverse { get; }
}
