/*
 * Holds four distances as readonly fields, set once by the constructor, so a value cannot change
 * after it is built. Nothing is computed or range-checked, so zero, negative or NaN distances are
 * stored as given.
 */
using System.Runtime.CompilerServices;

namespace Dial.PhotometrySuite.Charts;

/// <summary>
/// As a struct, default(EmergencySpacingValues) or a parameterless new leaves all four fields at
/// zero.
/// </summary>
public struct EmergencySpacingValues 
{
    public readonly double DistanceBorderTransverse;
    public readonly double DistanceTransverseTransverse;
    public readonly double DistanceAxialAxial;
    public readonly double DistanceBorderAxial;
    /// <param name="distanceBorderTransverse"></param>
    /// <param name="distanceTransverseTransverse"></param>
    /// <param name="distanceAxialAxial"></param>
    /// <param name="distanceBorderAxial"></param>
    public EmergencySpacingValues(double distanceBorderTransverse, double distanceTransverseTransverse, double distanceAxialAxial, double distanceBorderAxial)
        
    {
        DistanceBorderTransverse = distanceBorderTransverse;
        DistanceTransverseTransverse = distanceTransverseTransverse; 
        DistanceAxialAxial = distanceAxialAxial; 
        DistanceBorderAxial = distanceBorderAxial;
    }
}
