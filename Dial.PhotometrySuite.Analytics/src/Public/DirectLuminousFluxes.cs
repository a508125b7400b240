/*
 * Pairs two arrays of direct luminous flux values, one for the workplane and one for the ceiling;
 * the array references are stored as passed.
 */
namespace Dial.PhotometrySuite.Analytics.Public;

public struct DirectLuminousFluxes
{
    public DirectLuminousFluxes(double[] workplane, double[] ceiling) : this()
    {
        ValuesForWorkplane = workplane;
        ValuesForCeiling = ceiling;
    }

    public double[] ValuesForWorkplane { get; }
    public double[] ValuesForCeiling { get; }
}
