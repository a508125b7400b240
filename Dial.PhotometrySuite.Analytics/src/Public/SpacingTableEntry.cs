/*
 * One row of an emergency spacing table with five distances: axial-axial, axial-wall,
 * transverse-axial, transverse-transverse and wall-transverse, each marked with its short symbol.
 */
namespace Dial.PhotometrySuite.Analytics.Public;

public struct SpacingTableEntry {
    public SpacingTableEntry(double distanceAxialAxial, double distanceAxialWall, double distanceTransverseAxial, double distanceTransverseTransverse, double distanceWallTransverse) {
        DistanceAxialAxial = distanceAxialAxial;
        DistanceAxialWall = distanceAxialWall;
        DistanceTransverseAxial = distanceTransverseAxial;
        DistanceTransverseTransverse = distanceTransverseTransverse;
        DistanceWallTransverse = distanceWallTransverse;
    }

    public double DistanceAxialAxial { get; set; }            // dA-A
    public double DistanceAxialWall { get; set; }             // dA-W
    public double DistanceTransverseAxial { get; set; }       // dT-A 
    public double DistanceTransverseTransverse { get; set; }  // dT-T
    public double DistanceWallTransverse { get; set; }        // dW-T

    /// <summary>
    /// Prints each distance with one decimal after its two-letter tag and ends with a newline, so
    /// concatenating several entries yields one table line per entry.
    /// </summary>
    public override string ToString()
    {
        return $"AA  {DistanceAxialAxial:f1}  AW  {DistanceAxialWall:f1}  TA  {DistanceTransverseAxial:f1}  " +
               $"TT  {DistanceTransverseTransverse:f1}   WT  {DistanceWallTransverse:f1}\n";
    }
}
