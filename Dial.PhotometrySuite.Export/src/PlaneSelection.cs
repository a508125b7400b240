using Dial.PhotometrySuite.Core.Public;

namespace Dial.PhotometrySuite.Export;

/// <summary>
/// Which of the model's C planes (always the full circle) a file has to hold for a symmetry. When the
/// planes a symmetry needs are missing, the data are written without symmetry.
/// </summary>
internal static class PlaneSelection
{
    private static bool Is(double a, double b) => Math.Abs(a - b) < 1e-6;

    /// <summary>
    /// EULUMDAT stores Mc1..Mc2: C0 for rotation, C0–C180, C270–C360–C90, C0–C90, or all planes.
    /// </summary>
    public static (LdtSymmetry Symmetry, int[] Planes) ForLdt(double[] c, LdtSymmetry symmetry)
    {
        var mc = c.Length;
        int[] Where(Func<double, bool> take) => Enumerable.Range(0, mc).Where(i => take(c[i])).ToArray();
        var (planes, expected) = symmetry switch
        {
            LdtSymmetry.Rotation => (Where(a => Is(a, 0)), 1),
            LdtSymmetry.C0C180 => (Where(a => a <= 180 + 1e-6), mc / 2 + 1),
            LdtSymmetry.C90C270 => (Where(a => a >= 270 - 1e-6).Concat(Where(a => a <= 90 + 1e-6)).ToArray(), mc / 2 + 1),
            LdtSymmetry.C0C90 => (Where(a => a <= 90 + 1e-6), mc / 4 + 1),
            _ => (Where(_ => true), mc)
        };
        var complete = planes.Length == expected && symmetry switch
        {
            LdtSymmetry.C0C180 => mc % 2 == 0 && Is(c[planes[0]], 0) && Is(c[planes[planes.Length - 1]], 180),
            LdtSymmetry.C90C270 => mc % 4 == 0 && Is(c[planes[0]], 270) && Is(c[planes[planes.Length - 1]], 90),
            LdtSymmetry.C0C90 => mc % 4 == 0 && Is(c[planes[0]], 0) && Is(c[planes[planes.Length - 1]], 90),
            _ => true
        };
        return complete ? (symmetry, planes) : (LdtSymmetry.None, Where(_ => true));
    }

    /// <summary>
    /// LM-63 layouts: 0 for rotation, 0–90, 0–180, 90–270, or 0–360 with C0 repeated at 360.
    /// Returns the horizontal angles and the model plane written at each.
    /// </summary>
    public static (double[] Angles, int[] Planes) ForIes(double[] c, LdtSymmetry symmetry)
    {
        var indices = Enumerable.Range(0, c.Length);
        var (from, to) = symmetry switch
        {
            LdtSymmetry.Rotation => (0.0, 0.0),
            LdtSymmetry.C0C90 => (0.0, 90.0),
            LdtSymmetry.C0C180 => (0.0, 180.0),
            LdtSymmetry.C90C270 => (90.0, 270.0),
            _ => (double.NaN, double.NaN)
        };
        if (!double.IsNaN(from))
        {
            var planes = indices.Where(i => c[i] >= from - 1e-6 && c[i] <= to + 1e-6).ToArray();
            if (planes.Length > 0 && Is(c[planes[0]], from) && Is(c[planes[planes.Length - 1]], to))
                return (planes.Select(i => c[i]).ToArray(), planes);
        }
        var all = indices.ToList();
        var angles = all.Select(i => c[i]).ToList();
        if (Is(c[0], 0))
        {
            all.Add(0);
            angles.Add(360.0);
        }
        return (angles.ToArray(), all.ToArray());
    }
}
