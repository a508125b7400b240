/*
 * Builds a fixed model of 145 directions arranged in eight rings of constant theta, plus a
 * 258-triangle mesh that connects them, and keeps a caller-supplied array of 145 transmission
 * values. Instances come only from Create, which checks that array before the private constructor
 * runs. The constructor first fills Directions from the ring tables PhiPerCircle and ThetaAngles,
 * then Triangulate builds triangles whose corners are indices into Directions. That order matters.
 * Each band of triangles joins two neighbouring rings, and its index ranges follow from the
 * running counter in GetDirections.
 */
using Dial.PhotometrySuite.Core.MathFunctions;

namespace Dial.PhotometrySuite.Charts.Tregenza;

/// <summary>
/// Everything is set once during construction and exposed through get-only properties; the arrays
/// and the list returned are the very instances the class filled.
/// </summary>
public class TregenzaSkyModel
{
    #region Properties

    /// <summary>
    /// Number of directions in each of the eight rings, starting with the single entry at theta 0.
    /// The entries sum to 145 (1+6+12+18+24+24+30+30), which is both the size of Directions and the
    /// length Create demands. GetDirections divides 360 by each entry to get that ring's azimuth
    /// step.
    /// </summary>
    public int[] PhiPerCircle { get; } = [1, 6, 12, 18, 24, 24, 30, 30];

    /// <summary>
    /// Theta value for each ring in degrees, rising by 12 from 0 to 84. Entry i pairs with
    /// PhiPerCircle[i], so both arrays need eight entries for the fixed loop bound in
    /// GetDirections.
    /// </summary>
    public double[] ThetaAngles { get; } = [0.0, 12.0, 24.0, 36.0, 48.0, 60.0, 72.0, 84.0];

    /// <summary>
    /// The initial capacity of 258 equals the number of triangles Triangulate adds: 6 + 18 + 30 +
    /// 42 + 48 + 54 + 60. The first band is a fan of 6 around index 0, and each later band adds the
    /// sum of its two rings' counts, for example 12 + 18 = 30.
    /// </summary>
    public List<Triangle3D> Mesh { get; } = new (258);

    /// <summary>
    /// GetDirections fills this array ring by ring. Index 0 holds the theta 0 entry, then come 1-6,
    /// 7-18, 19-36, 37-60, 61-84, 85-114 and 115-144. Triangulate hard-codes exactly these ranges.
    /// </summary>
    public Vector3D[] Directions { get; } = new Vector3D[145];

    #endregion Properties

    #region Constructor

    /// <summary>
    /// The constructor is private, so the only way in is Create, which has already rejected a null
    /// array or one of the wrong length.
    /// </summary>
    private TregenzaSkyModel(double[] transmissionValues)
    {
        // The array reference is kept as given and not copied, so later writes by the caller to
        // that array show through TransmissionValues.
        TransmissionValues = transmissionValues;
        // Directions must be fully populated before Triangulate runs, because every Triangle3D
        // receives this array together with indices into it.
        GetDirections();
        Triangulate();
    }

    #endregion Constructor

    /// <summary>
    /// Walks the eight rings in order and, within each, steps the azimuth from 0 in equal
    /// increments, writing each result at the next free index. For ring 2, for example, the step is
    /// 360 / 12 = 30, phi runs 0, 30, ..., 330 at theta 24, and the entries land at indices 7
    /// through 18.
    /// </summary>
    private void GetDirections()
    {
        // This is the running index into Directions. After the last ring it reaches 145, exactly
        // the array length, so raising the total in PhiPerCircle would make the write below throw
        // IndexOutOfRangeException.
        int count = 0;

        for (int i = 0; i < 8; i++)
        {
            // For ring 0 the step is 360 with only one entry, so only phi 0 is produced.
            double azimuth = 360.0 / PhiPerCircle[i];

            for (var n = 0; n < PhiPerCircle[i]; n++)
            {
                var phi = n * azimuth;
                var theta = ThetaAngles[i];
                // Phi is negated before conversion while theta is not, so the azimuth passed in
                // decreases as n increases. Both values go through ToRadian because the tables
                // hold degrees.
                Directions[count] = new Vector3D(-phi.ToRadian(), theta.ToRadian());

                count++;
            }
        }
    }

    /// <summary>
    /// Lists every triangle explicitly as three indices into Directions. In each band, every
    /// triangle has one edge between neighbouring entries of one ring and its third corner on the
    /// other ring, so a band holds one triangle per ring edge. Each band after the first starts
    /// from the first indices of its inner and outer rings, crosses the seam to the last outer
    /// index, then moves down both rings until it closes on the starting pair.
    /// </summary>
    private void Triangulate()
    {
        // Ring 1
        Mesh.Add(new Triangle3D(0, 1, 6, Directions));
        // Band 1 is a fan. Index 0 is joined to each neighbouring pair of indices 1-6, giving 6
        // triangles, and the first one closes the seam between 1 and 6.
        Mesh.Add(new Triangle3D(0, 6, 5, Directions));
        Mesh.Add(new Triangle3D(0, 5, 4, Directions));
        Mesh.Add(new Triangle3D(0, 4, 3, Directions));
        Mesh.Add(new Triangle3D(0, 3, 2, Directions));
        Mesh.Add(new Triangle3D(0, 2, 1, Directions));

        // Ring 2
        Mesh.Add(new Triangle3D(1, 7, 18, Directions));
        // Band 2 joins indices 1-6 to 7-18, giving 6 + 12 = 18 triangles. Each inner vertex spans
        // two outer edges; index 1, for instance, takes 7-18 here and 8-7 at the end.
        Mesh.Add(new Triangle3D(1, 18, 6, Directions));
        Mesh.Add(new Triangle3D(6, 18, 17, Directions));
        Mesh.Add(new Triangle3D(6, 17, 16, Directions));
        Mesh.Add(new Triangle3D(6, 16, 5, Directions));
        Mesh.Add(new Triangle3D(5, 16, 15, Directions));
        Mesh.Add(new Triangle3D(5, 15, 14, Directions));
        Mesh.Add(new Triangle3D(5, 14, 4, Directions));
        Mesh.Add(new Triangle3D(4, 14, 13, Directions));
        Mesh.Add(new Triangle3D(4, 13, 12, Directions));
        Mesh.Add(new Triangle3D(4, 12, 3, Directions));
        Mesh.Add(new Triangle3D(3, 12, 11, Directions));
        Mesh.Add(new Triangle3D(3, 11, 10, Directions));
        Mesh.Add(new Triangle3D(3, 10, 2, Directions));
        Mesh.Add(new Triangle3D(2, 10, 9, Directions));
        Mesh.Add(new Triangle3D(2, 9, 8, Directions));
        Mesh.Add(new Triangle3D(2, 8, 1, Directions));
        Mesh.Add(new Triangle3D(1, 8, 7, Directions));

        // Ring 3
        Mesh.Add(new Triangle3D(7, 19, 36, Directions));
        // Band 3 joins 7-18 to 19-36, giving 30 triangles. Because 18 / 12 = 1.5, inner vertices
        // alternate between spanning two outer edges and one (7 spans two, 18 one, 17 two).
        Mesh.Add(new Triangle3D(7, 36, 18, Directions));
        Mesh.Add(new Triangle3D(18, 36, 35, Directions));
        Mesh.Add(new Triangle3D(18, 35, 17, Directions));
        Mesh.Add(new Triangle3D(17, 35, 34, Directions));
        Mesh.Add(new Triangle3D(17, 34, 33, Directions));
        Mesh.Add(new Triangle3D(17, 33, 16, Directions));
        Mesh.Add(new Triangle3D(16, 33, 32, Directions));
        Mesh.Add(new Triangle3D(16, 32, 15, Directions));
        Mesh.Add(new Triangle3D(15, 32, 31, Directions));
        Mesh.Add(new Triangle3D(15, 31, 30, Directions));
        Mesh.Add(new Triangle3D(15, 30, 14, Directions));
        Mesh.Add(new Triangle3D(14, 30, 29, Directions));
        Mesh.Add(new Triangle3D(14, 29, 13, Directions));
        Mesh.Add(new Triangle3D(13, 29, 28, Directions));
        Mesh.Add(new Triangle3D(13, 28, 27, Directions));
        Mesh.Add(new Triangle3D(13, 27, 12, Directions));
        Mesh.Add(new Triangle3D(12, 27, 26, Directions));
        Mesh.Add(new Triangle3D(12, 26, 11, Directions));
        Mesh.Add(new Triangle3D(11, 26, 25, Directions));
        Mesh.Add(new Triangle3D(11, 25, 24, Directions));
        Mesh.Add(new Triangle3D(11, 24, 10, Directions));
        Mesh.Add(new Triangle3D(10, 24, 23, Directions));
        Mesh.Add(new Triangle3D(10, 23, 22, Directions));
        Mesh.Add(new Triangle3D(10, 22, 9, Directions));
        Mesh.Add(new Triangle3D(9, 22, 21, Directions));
        Mesh.Add(new Triangle3D(9, 21, 8, Directions));
        Mesh.Add(new Triangle3D(8, 21, 20, Directions));
        Mesh.Add(new Triangle3D(8, 20, 7, Directions));
        Mesh.Add(new Triangle3D(7, 20, 19, Directions));

        // Ring 4
        Mesh.Add(new Triangle3D(19, 37, 60, Directions));
        // Band 4 joins 19-36 (18 entries) to 37-60 (24 entries), giving 42 triangles.
        Mesh.Add(new Triangle3D(19, 60, 36, Directions));
        Mesh.Add(new Triangle3D(36, 60, 59, Directions));
        Mesh.Add(new Triangle3D(36, 59, 35, Directions));
        Mesh.Add(new Triangle3D(35, 59, 58, Directions));
        Mesh.Add(new Triangle3D(35, 58, 34, Directions));
        Mesh.Add(new Triangle3D(34, 58, 57, Directions));
        Mesh.Add(new Triangle3D(34, 57, 56, Directions));
        Mesh.Add(new Triangle3D(34, 56, 33, Directions));
        Mesh.Add(new Triangle3D(33, 56, 55, Directions));
        Mesh.Add(new Triangle3D(33, 55, 32, Directions));
        Mesh.Add(new Triangle3D(32, 55, 54, Directions));
        Mesh.Add(new Triangle3D(32, 54, 53, Directions));
        Mesh.Add(new Triangle3D(32, 53, 31, Directions));
        Mesh.Add(new Triangle3D(31, 53, 52, Directions));
        Mesh.Add(new Triangle3D(31, 52, 30, Directions));
        Mesh.Add(new Triangle3D(30, 52, 51, Directions));
        Mesh.Add(new Triangle3D(30, 51, 29, Directions));
        Mesh.Add(new Triangle3D(29, 51, 50, Directions));
        Mesh.Add(new Triangle3D(29, 50, 49, Directions));
        Mesh.Add(new Triangle3D(29, 49, 28, Directions));
        Mesh.Add(new Triangle3D(28, 49, 48, Directions));
        Mesh.Add(new Triangle3D(28, 48, 27, Directions));
        Mesh.Add(new Triangle3D(27, 48, 47, Directions));
        Mesh.Add(new Triangle3D(27, 47, 26, Directions));
        Mesh.Add(new Triangle3D(26, 47, 46, Directions));
        Mesh.Add(new Triangle3D(26, 46, 25, Directions));
        Mesh.Add(new Triangle3D(25, 46, 45, Directions));
        Mesh.Add(new Triangle3D(25, 45, 24, Directions));
        Mesh.Add(new Triangle3D(24, 45, 44, Directions));
        Mesh.Add(new Triangle3D(24, 44, 43, Directions));
        Mesh.Add(new Triangle3D(24, 43, 23, Directions));
        Mesh.Add(new Triangle3D(23, 43, 42, Directions));
        Mesh.Add(new Triangle3D(23, 42, 22, Directions));
        Mesh.Add(new Triangle3D(22, 42, 41, Directions));
        Mesh.Add(new Triangle3D(22, 41, 40, Directions));
        Mesh.Add(new Triangle3D(22, 40, 21, Directions));
        Mesh.Add(new Triangle3D(21, 40, 39, Directions));
        Mesh.Add(new Triangle3D(21, 39, 20, Directions));
        Mesh.Add(new Triangle3D(20, 39, 38, Directions));
        Mesh.Add(new Triangle3D(20, 38, 19, Directions));
        Mesh.Add(new Triangle3D(19, 38, 37, Directions));

        // Ring 5
        Mesh.Add(new Triangle3D(37, 61, 84, Directions));
        // Band 5 joins two rings of 24 entries each, 37-60 and 61-84, giving 48 triangles, one per
        // edge of either ring.
        Mesh.Add(new Triangle3D(37, 84, 60, Directions));
        Mesh.Add(new Triangle3D(60, 84, 59, Directions));
        Mesh.Add(new Triangle3D(59, 84, 83, Directions));
        Mesh.Add(new Triangle3D(59, 83, 58, Directions));
        Mesh.Add(new Triangle3D(58, 83, 82, Directions));
        Mesh.Add(new Triangle3D(58, 82, 57, Directions));
        Mesh.Add(new Triangle3D(57, 82, 81, Directions));
        Mesh.Add(new Triangle3D(57, 81, 56, Directions));
        Mesh.Add(new Triangle3D(56, 81, 80, Directions));
        Mesh.Add(new Triangle3D(56, 80, 55, Directions));
        Mesh.Add(new Triangle3D(55, 80, 79, Directions));
        Mesh.Add(new Triangle3D(55, 79, 54, Directions));
        Mesh.Add(new Triangle3D(54, 79, 78, Directions));
        Mesh.Add(new Triangle3D(54, 78, 53, Directions));
        Mesh.Add(new Triangle3D(53, 78, 77, Directions));
        Mesh.Add(new Triangle3D(53, 77, 52, Directions));
        Mesh.Add(new Triangle3D(52, 77, 76, Directions));
        Mesh.Add(new Triangle3D(52, 76, 75, Directions));
        Mesh.Add(new Triangle3D(52, 75, 51, Directions));
        Mesh.Add(new Triangle3D(51, 75, 74, Directions));
        Mesh.Add(new Triangle3D(51, 74, 50, Directions));
        Mesh.Add(new Triangle3D(50, 74, 73, Directions));
        Mesh.Add(new Triangle3D(50, 73, 49, Directions));
        Mesh.Add(new Triangle3D(49, 73, 48, Directions));
        Mesh.Add(new Triangle3D(48, 73, 72, Directions));
        Mesh.Add(new Triangle3D(48, 72, 47, Directions));
        Mesh.Add(new Triangle3D(47, 72, 71, Directions));
        Mesh.Add(new Triangle3D(47, 71, 46, Directions));
        Mesh.Add(new Triangle3D(46, 71, 70, Directions));
        Mesh.Add(new Triangle3D(46, 70, 45, Directions));
        Mesh.Add(new Triangle3D(45, 70, 69, Directions));
        Mesh.Add(new Triangle3D(45, 69, 44, Directions));
        Mesh.Add(new Triangle3D(44, 69, 68, Directions));
        Mesh.Add(new Triangle3D(44, 68, 43, Directions));
        Mesh.Add(new Triangle3D(43, 68, 67, Directions));
        Mesh.Add(new Triangle3D(43, 67, 42, Directions));
        Mesh.Add(new Triangle3D(42, 67, 66, Directions));
        Mesh.Add(new Triangle3D(42, 66, 41, Directions));
        Mesh.Add(new Triangle3D(41, 66, 65, Directions));
        Mesh.Add(new Triangle3D(41, 65, 40, Directions));
        Mesh.Add(new Triangle3D(40, 65, 64, Directions));
        Mesh.Add(new Triangle3D(40, 64, 63, Directions));
        Mesh.Add(new Triangle3D(40, 63, 39, Directions));
        Mesh.Add(new Triangle3D(39, 63, 62, Directions));
        Mesh.Add(new Triangle3D(39, 62, 38, Directions));
        Mesh.Add(new Triangle3D(38, 62, 61, Directions));
        Mesh.Add(new Triangle3D(38, 61, 37, Directions));

        // Ring 6
        Mesh.Add(new Triangle3D(61, 85, 114, Directions));
        // Band 6 joins 61-84 (24 entries) to 85-114 (30 entries), giving 54 triangles.
        Mesh.Add(new Triangle3D(61, 114, 84, Directions));
        Mesh.Add(new Triangle3D(84, 114, 113, Directions));
        Mesh.Add(new Triangle3D(84, 113, 83, Directions));
        Mesh.Add(new Triangle3D(83, 113, 112, Directions));
        Mesh.Add(new Triangle3D(83, 112, 82, Directions));
        Mesh.Add(new Triangle3D(82, 112, 111, Directions));
        Mesh.Add(new Triangle3D(82, 111, 81, Directions));
        Mesh.Add(new Triangle3D(81, 111, 110, Directions));
        Mesh.Add(new Triangle3D(81, 110, 80, Directions));
        Mesh.Add(new Triangle3D(80, 110, 109, Directions));
        Mesh.Add(new Triangle3D(80, 109, 108, Directions));
        Mesh.Add(new Triangle3D(80, 108, 79, Directions));
        Mesh.Add(new Triangle3D(79, 108, 107, Directions));
        Mesh.Add(new Triangle3D(79, 107, 78, Directions));
        Mesh.Add(new Triangle3D(78, 107, 106, Directions));
        Mesh.Add(new Triangle3D(78, 106, 77, Directions));
        Mesh.Add(new Triangle3D(77, 106, 105, Directions));
        Mesh.Add(new Triangle3D(77, 105, 104, Directions));
        Mesh.Add(new Triangle3D(77, 104, 76, Directions));
        Mesh.Add(new Triangle3D(76, 104, 103, Directions));
        Mesh.Add(new Triangle3D(76, 103, 75, Directions));
        Mesh.Add(new Triangle3D(75, 103, 102, Directions));
        Mesh.Add(new Triangle3D(75, 102, 74, Directions));
        Mesh.Add(new Triangle3D(74, 102, 101, Directions));
        Mesh.Add(new Triangle3D(74, 101, 100, Directions));
        Mesh.Add(new Triangle3D(74, 100, 73, Directions));
        Mesh.Add(new Triangle3D(73, 100, 72, Directions));
        Mesh.Add(new Triangle3D(72, 100, 99, Directions));
        Mesh.Add(new Triangle3D(72, 99, 98, Directions));
        Mesh.Add(new Triangle3D(72, 98, 71, Directions));
        Mesh.Add(new Triangle3D(71, 98, 97, Directions));
        Mesh.Add(new Triangle3D(71, 97, 70, Directions));
        Mesh.Add(new Triangle3D(70, 97, 96, Directions));
        Mesh.Add(new Triangle3D(70, 96, 69, Directions));
        Mesh.Add(new Triangle3D(69, 96, 95, Directions));
        Mesh.Add(new Triangle3D(69, 95, 68, Directions));
        Mesh.Add(new Triangle3D(68, 95, 94, Directions));
        Mesh.Add(new Triangle3D(68, 94, 93, Directions));
        Mesh.Add(new Triangle3D(68, 93, 67, Directions));
        Mesh.Add(new Triangle3D(67, 93, 92, Directions));
        Mesh.Add(new Triangle3D(67, 92, 66, Directions));
        Mesh.Add(new Triangle3D(66, 92, 91, Directions));
        Mesh.Add(new Triangle3D(66, 91, 65, Directions));
        Mesh.Add(new Triangle3D(65, 91, 90, Directions));
        Mesh.Add(new Triangle3D(65, 90, 89, Directions));
        Mesh.Add(new Triangle3D(65, 89, 64, Directions));
        Mesh.Add(new Triangle3D(64, 89, 88, Directions));
        Mesh.Add(new Triangle3D(64, 88, 63, Directions));
        Mesh.Add(new Triangle3D(63, 88, 87, Directions));
        Mesh.Add(new Triangle3D(63, 87, 86, Directions));
        Mesh.Add(new Triangle3D(63, 86, 62, Directions));
        Mesh.Add(new Triangle3D(62, 86, 85, Directions));
        Mesh.Add(new Triangle3D(62, 85, 61, Directions));

        // Ring 7
        Mesh.Add(new Triangle3D(85, 115, 144, Directions));
        // Band 7 joins 85-114 to the outermost ring, 115-144, giving 60 triangles. Index 144 is
        // the last entry of Directions, and no triangle reaches beyond this ring.
        Mesh.Add(new Triangle3D(85, 144, 114, Directions));
        Mesh.Add(new Triangle3D(114, 144, 143, Directions));
        Mesh.Add(new Triangle3D(114, 143, 113, Directions));
        Mesh.Add(new Triangle3D(113, 143, 142, Directions));
        Mesh.Add(new Triangle3D(113, 142, 112, Directions));
        Mesh.Add(new Triangle3D(112, 142, 141, Directions));
        Mesh.Add(new Triangle3D(112, 141, 111, Directions));
        Mesh.Add(new Triangle3D(111, 141, 140, Directions));
        Mesh.Add(new Triangle3D(111, 140, 110, Directions));
        Mesh.Add(new Triangle3D(110, 140, 139, Directions));
        Mesh.Add(new Triangle3D(110, 139, 109, Directions));
        Mesh.Add(new Triangle3D(109, 139, 138, Directions));
        Mesh.Add(new Triangle3D(109, 138, 108, Directions));
        Mesh.Add(new Triangle3D(108, 138, 137, Directions));
        Mesh.Add(new Triangle3D(108, 137, 107, Directions));
        Mesh.Add(new Triangle3D(107, 137, 136, Directions));
        Mesh.Add(new Triangle3D(107, 136, 106, Directions));
        Mesh.Add(new Triangle3D(106, 136, 135, Directions));
        Mesh.Add(new Triangle3D(106, 135, 105, Directions));
        Mesh.Add(new Triangle3D(105, 135, 134, Directions));
        Mesh.Add(new Triangle3D(105, 134, 104, Directions));
        Mesh.Add(new Triangle3D(104, 134, 133, Directions));
        Mesh.Add(new Triangle3D(104, 133, 103, Directions));
        Mesh.Add(new Triangle3D(103, 133, 132, Directions));
        Mesh.Add(new Triangle3D(103, 132, 102, Directions));
        Mesh.Add(new Triangle3D(102, 132, 131, Directions));
        Mesh.Add(new Triangle3D(102, 131, 101, Directions));
        Mesh.Add(new Triangle3D(101, 131, 130, Directions));
        Mesh.Add(new Triangle3D(101, 130, 100, Directions));
        Mesh.Add(new Triangle3D(100, 130, 129, Directions));
        Mesh.Add(new Triangle3D(100, 129, 99, Directions));
        Mesh.Add(new Triangle3D(99, 129, 128, Directions));
        Mesh.Add(new Triangle3D(99, 128, 98, Directions));
        Mesh.Add(new Triangle3D(98, 128, 127, Directions));
        Mesh.Add(new Triangle3D(98, 127, 97, Directions));
        Mesh.Add(new Triangle3D(97, 127, 126, Directions));
        Mesh.Add(new Triangle3D(97, 126, 96, Directions));
        Mesh.Add(new Triangle3D(96, 126, 125, Directions));
        Mesh.Add(new Triangle3D(96, 125, 95, Directions));
        Mesh.Add(new Triangle3D(95, 125, 124, Directions));
        Mesh.Add(new Triangle3D(95, 124, 94, Directions));
        Mesh.Add(new Triangle3D(94, 124, 123, Directions));
        Mesh.Add(new Triangle3D(94, 123, 93, Directions));
        Mesh.Add(new Triangle3D(93, 123, 122, Directions));
        Mesh.Add(new Triangle3D(93, 122, 92, Directions));
        Mesh.Add(new Triangle3D(92, 122, 121, Directions));
        Mesh.Add(new Triangle3D(92, 121, 91, Directions));
        Mesh.Add(new Triangle3D(91, 121, 120, Directions));
        Mesh.Add(new Triangle3D(91, 120, 90, Directions));
        Mesh.Add(new Triangle3D(90, 120, 119, Directions));
        Mesh.Add(new Triangle3D(90, 119, 89, Directions));
        Mesh.Add(new Triangle3D(89, 119, 118, Directions));
        Mesh.Add(new Triangle3D(89, 118, 88, Directions));
        Mesh.Add(new Triangle3D(88, 118, 117, Directions));
        Mesh.Add(new Triangle3D(88, 117, 87, Directions));
        Mesh.Add(new Triangle3D(87, 117, 116, Directions));
        Mesh.Add(new Triangle3D(87, 116, 86, Directions));
        Mesh.Add(new Triangle3D(86, 116, 115, Directions));
        // This last triangle closes band 7 back onto the pair 85 and 115 that the band started
        // from.
        Mesh.Add(new Triangle3D(86, 115, 85, Directions));
    }

    #region Methods

    /// <summary>
    /// Returns a new instance of a TregenzaSkyModel
    /// </summary>
    public static TregenzaSkyModel Create(double[] transmissionValues)
    {
        // Null is rejected first, so the length check below never reads Length through a null
        // reference.
        if (transmissionValues == null)
        {
            throw new ArgumentNullException(nameof(transmissionValues));
        }

        // Exactly 145 values are required, matching the count of Directions. Any other length,
        // including an empty array, throws before any directions or triangles are built.
        if (transmissionValues.Length != 145)
        {
            throw new ArgumentOutOfRangeException(nameof(transmissionValues.Length));
        }

        // Directions and Mesh are built inside the constructor, so every returned instance already
        // has all 145 directions and all 258 triangles.
        return new TregenzaSkyModel(transmissionValues);
    }

    #endregion Methods

    #region Fields

    /// <summary>
    /// Assigned once by the constructor to the array passed to Create, so its length is always 145.
    /// </summary>
    public double[] TransmissionValues { get; }

    #endregion Fields
}
