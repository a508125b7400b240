/*
 * Turns an IES LM-63 text into a RawPhotometry in one forward pass over SourceText, which keeps
 * the read position, so the steps must stay in file order. The header loop files keyword lines
 * into the RawInformation lists until the TILT line, and the tilt block is then read or skipped.
 * After that come the numeric fields, the angle lists and one candela row per horizontal angle.
 * Candela are scaled by a single factor, and GetSymmetry derives the symmetry from the span of the
 * horizontal angles. Add and Join build and read the keyword lists that fill the product fields at
 * the end.
 */
using System.Globalization;
using Dial.PhotometrySuite.Core.BaseFormat;
using Dial.PhotometrySuite.Core.Public;
using static Dial.PhotometrySuite.Core.Module;

namespace Dial.PhotometrySuite.Import;

/// <summary>
/// Reads IES LM-63 (1986 to 2019) with photometric type C: keyword lines up to TILT=, the tilt block
/// of TILT=INCLUDE, then the numeric part as blank- or comma-separated numbers.
/// </summary>
internal static class IesReader
{
    public static RawPhotometry Read(SourceText src)
    {
        var raw = new RawPhotometry();
        var info = raw.RawInformation;
        // The last bracketed keyword, so that a [MORE] line continues it; a [MORE] before any
        // keyword is stored under MORE itself.
        string? lastKey = null;
        string line;
        while (true)
        {
            line = src.Line("TILT= line").Trim();
            // The loop ends only at a line that starts with TILT and holds an '=', so both
            // "TILT=NONE" and "TILT = NONE" end it.
            if (line.StartsWith("TILT", StringComparison.OrdinalIgnoreCase) && line.Contains('=')) break;
            // Only the first row can be the format line; an IESNA text on a later row goes to
            // TEXT.
            if (src.Row == 1 && (line.StartsWith("IESNA", StringComparison.OrdinalIgnoreCase) || line.StartsWith("IES:", StringComparison.OrdinalIgnoreCase)))
                Add(info, "FORMAT", line);
            else if (line.StartsWith("[") && line.IndexOf(']') > 1)
            {
                // The key is upper-cased so that [Manufac] and [MANUFAC] share one list; the
                // IndexOf(']') > 1 test above excludes "[]".
                var key = line.Substring(1, line.IndexOf(']') - 1).Trim().ToUpperInvariant();
                var value = line.Substring(line.IndexOf(']') + 1).Trim();
                if (key == "MORE" && lastKey != null) Add(info, lastKey, value);
                else Add(info, lastKey = key, value);
            }
            else if (line.Length > 0) Add(info, "TEXT", line);
        }

        // Everything after the first '=' is the tilt value, so "TILT= NONE" gives "NONE"; any
        // value but INCLUDE or NONE is taken as a file name.
        var tilt = line.Substring(line.IndexOf('=') + 1).Trim();
        if (tilt.Equals("INCLUDE", StringComparison.OrdinalIgnoreCase))
        {
            // Lamp-to-luminaire geometry, count, angles and factors; kept as text, not applied.
            var geometry = src.Int("TILT lamp-to-luminaire geometry");
            var count = src.Int("number of TILT angles");
            if (count is < 1 or > 3600) throw src.Error($"Number of TILT angles {count} out of range");
            var angles = src.Numbers(count, "TILT angle");
            var factors = src.Numbers(count, "TILT multiplying factor");
            // Three TILT entries in this order: geometry, angles, factors. Join would run them
            // together.
            Add(info, "TILT", geometry.ToString(CultureInfo.InvariantCulture));
            Add(info, "TILT", string.Join(" ", angles.Select(a => a.ToString(CultureInfo.InvariantCulture))));
            Add(info, "TILT", string.Join(" ", factors.Select(f => f.ToString(CultureInfo.InvariantCulture))));
        }
        else if (!tilt.Equals("NONE", StringComparison.OrdinalIgnoreCase))
            src.Warn($"TILT file \"{tilt}\" is not read; the photometry is taken without tilt data");

        var lamps = src.Int("number of lamps");
        var lumensPerLamp = src.Number("lumens per lamp");
        var multiplier = src.Number("candela multiplier");
        var nv = src.Int("number of vertical angles");
        if (nv is < 2 or > 3600) throw src.Error($"Number of vertical angles {nv} out of range");
        var nh = src.Int("number of horizontal angles");
        if (nh is < 1 or > 3600) throw src.Error($"Number of horizontal angles {nh} out of range");
        var photometricType = src.Int("photometric type");
        if (photometricType != 1) throw src.Error($"Photometric type {photometricType} is not supported, only type C (1)");
        var units = src.Int("units type");
        if (units is not (1 or 2)) throw src.Error($"Units type {units} unknown (1 feet, 2 metres)");
        // Dimensions are turned into mm; units 2 (metres) multiplies by 1000, so 0.6 becomes 600.
        double ToMm(double v) => units == 1 ? MathToolBox.FeetToMillimeter(v) : v * 1000.0;
        var width = ToMm(src.Number("luminous width"));
        var length = ToMm(src.Number("luminous length"));
        var height = ToMm(src.Number("luminous height"));
        var ballastFactor = src.Number("ballast factor");
        // Read only to move past the field; its value is not used.
        src.Number("ballast-lamp photometric factor / future use");
        var watts = src.Number("input watts");

        raw.GAngles = src.Numbers(nv, "vertical angle");
        for (var i = 0; i < nv; i++)
        {
            // Strictly rising, so a repeated angle (0, 0, 5) fails as well as a falling one.
            if (raw.GAngles[i] is < 0 or > 180 || (i > 0 && raw.GAngles[i] <= raw.GAngles[i - 1]))
                throw src.Error("Vertical angles must rise within 0° to 180°");
        }
        var h = src.Numbers(nh, "horizontal angle");
        for (var i = 1; i < nh; i++)
        {
            if (h[i] <= h[i - 1]) throw src.Error("Horizontal angles must rise");
        }
        // Runs after the rise check, so the first and last angles are the span.
        raw.Symmetry = GetSymmetry(src, h);

        // Any negative lumens per lamp marks absolute photometry (LM-63 writes -1).
        raw.IsAbsolute = lumensPerLamp < 0;
        // Past the absolute test lumens per lamp is 0 or more, so this asks for a positive value
        // and at least one lamp, which keeps the factor's division from being by zero.
        if (!raw.IsAbsolute && (lamps < 1 || lumensPerLamp == 0)) throw src.Error($"Relative photometry needs lamps and lumens per lamp ({lamps} x {lumensPerLamp} lm)");
        // Example: 2 lamps × 1500 lm × ballast 0.95 gives 2850 lm, and the factor 1 × 1000 / 3000
        // = 0.333 turns 300 cd into 100 cd/klm; absolute files state no flux, hence NaN.
        raw.TotalFlux = raw.IsAbsolute ? double.NaN : lamps * lumensPerLamp * ballastFactor;
        // Relative candela refer to the rated lamp lumens; the ballast factor scales flux and
        // intensities alike, so it cancels out of the cd/klm values.
        var factor = raw.IsAbsolute ? multiplier * ballastFactor : multiplier * 1000.0 / (lamps * lumensPerLamp);

        // The row after the one last read, where the candela rows are expected to begin.
        raw.DataRow = src.Row + 1;
        for (var i = 0; i < nh; i++)
        {
            var values = src.Numbers(nv, $"candela value of horizontal angle {h[i]:0.##}");
            if (values.Any(v => v < 0)) throw src.Error("Negative candela value");
            // A full 0–360 layout repeats C0 at 360, which the model does not hold twice.
            if (raw.Symmetry == LdtSymmetry.None && Math.Abs(h[i] - 360) < 1e-6) continue;
            // A rotational file stores its one plane at C0 whatever angle it states; each value is
            // scaled by the factor above.
            raw.Planes.Add(new Halfplane(raw.Symmetry == LdtSymmetry.Rotation ? 0.0 : h[i], values.Select(v => v * factor).ToList()));
        }

        // One lamp set for the whole luminaire: Count -1 marks absolute data, and the name comes
        // from [LAMP], else [LAMPCAT].
        raw.LampSets.Add(new LampSet
        {
            Count = raw.IsAbsolute ? -1 : lamps,
            Name = Join(info, "LAMP") is { Length: > 0 } lamp ? lamp : Join(info, "LAMPCAT"),
            Flux = raw.TotalFlux,
            Watts = watts
        });

        // Negative width and length stand for round shapes; a circle has LDT width 0.
        raw.LeoLength = Math.Abs(length);
        // Example: width and length both -0.3 m give LeoLength 300 and LeoWidth 0; when only one
        // is negative, both magnitudes are kept.
        raw.LeoWidth = width < 0 && length < 0 ? 0.0 : Math.Abs(width);
        raw.LeoHeightC0 = raw.LeoHeightC90 = raw.LeoHeightC180 = raw.LeoHeightC270 = Math.Abs(height);
        raw.Length = raw.LeoLength;
        raw.Width = raw.LeoWidth;
        raw.Height = Math.Abs(height);
        // Example: 1200 × 100 mm is a line shape (1200 ≥ 2 × 100); 600 × 600, or a circle with
        // width 0, gives PointShapeNonSymmetric unless the symmetry is rotational.
        var (small, large) = (Math.Min(raw.Length, raw.Width), Math.Max(raw.Length, raw.Width));
        raw.Geometry = raw.Symmetry == LdtSymmetry.Rotation ? LdtGeometry.PointShapeSymmetric
            : small > 0 && large >= 2 * small ? LdtGeometry.LineShape
            : LdtGeometry.PointShapeNonSymmetric;

        // A keyword missing from the file leaves its field an empty string.
        raw.Manufacturer = Join(info, "MANUFAC");
        raw.ProductName = Join(info, "LUMINAIRE");
        raw.ProductNumber = Join(info, "LUMCAT");
        raw.ReportNumber = Join(info, "TEST");
        raw.Laboratory = Join(info, "TESTLAB");
        raw.DateAndOperator = Join(info, "ISSUEDATE");
        raw.MeasuringDate = Join(info, "TESTDATE");
        return raw;
    }

    /// <summary>
    /// The LM-63 horizontal layouts: 0 only is rotational, 0–90 is symmetric in both planes, 0–180
    /// about C0–C180, 90–270 about C90–C270, and 0 up to 360 has no symmetry.
    /// </summary>
    private static LdtSymmetry GetSymmetry(SourceText src, double[] h)
    {
        // Tolerance of 1e-6, so an angle of 90.0000001 still counts as 90.
        bool Is(double a, double b) => Math.Abs(a - b) < 1e-6;
        var (first, last) = (h[0], h[h.Length - 1]);
        // A single angle is rotational whatever its value. Order matters: 0 to 180 is matched as
        // C0C180 before the None case below is tried.
        if (h.Length == 1) return LdtSymmetry.Rotation;
        if (Is(first, 0) && Is(last, 90)) return LdtSymmetry.C0C90;
        if (Is(first, 0) && Is(last, 180)) return LdtSymmetry.C0C180;
        if (Is(first, 90) && Is(last, 270)) return LdtSymmetry.C90C270;
        // Any layout starting at 0 and ending above 180 up to 360 has no symmetry, for example 0
        // to 350 or 0 to 360.
        if (Is(first, 0) && last > 180 && last <= 360) return LdtSymmetry.None;
        // Other spans, such as 0 to 120 or 45 to 135, fail.
        throw src.Error($"Horizontal angles from {first:0.##}° to {last:0.##}° are no LM-63 layout");
    }

    private static void Add(Dictionary<string, List<string>> info, string key, string value)
    {
        // The list is created on first use, so the values of a repeated keyword gather in file
        // order.
        if (!info.TryGetValue(key, out var list)) info[key] = list = new List<string>();
        list.Add(value);
    }

    /// <summary>
    /// Values are joined by single spaces, so a keyword with its [MORE] lines reads as one text.
    /// </summary>
    private static string Join(Dictionary<string, List<string>> info, string key)
        => info.TryGetValue(key, out var list) ? string.Join(" ", list).Trim() : string.Empty;
}
