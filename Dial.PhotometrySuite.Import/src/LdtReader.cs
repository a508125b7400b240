/*
 * Turns a EULUMDAT text into a RawPhotometry by reading its fixed line layout strictly in order
 * through SourceText: each Line, LineInt or LineNumber call takes the next line. Counts and
 * indicators are range-checked before they size the loops that follow. The symmetry indicator then
 * picks the span of C planes that hold intensities, and each plane of that span becomes one
 * Halfplane. Lamp blocks become LampSet entries, with ParseCri reading the colour rendering field.
 */
using Dial.PhotometrySuite.Core.BaseFormat;
using Dial.PhotometrySuite.Core.MathFunctions;
using Dial.PhotometrySuite.Core.Public;

namespace Dial.PhotometrySuite.Import;

/// <summary>
/// Reads the EULUMDAT line layout: one field per line, lamp sets as blocks of six lines, then the
/// C angles, the G angles and the intensities of the C planes the symmetry indicator requires.
/// </summary>
internal static class LdtReader
{
    public static RawPhotometry Read(SourceText src)
    {
        var raw = new RawPhotometry();
        raw.Manufacturer = src.Line("company identification (line 1)").Trim();

        var type = src.LineInt("type indicator Ityp");
        // An unknown type only warns; types 0 to 3 map straight onto LdtGeometry.
        if (type is < 0 or > 3) src.Warn($"Unknown type indicator {type}, geometry left undefined");
        raw.Geometry = type is >= 0 and <= 3 ? (LdtGeometry)type : LdtGeometry.Undefined;

        var sym = src.LineInt("symmetry indicator Isym");
        // An unknown symmetry fails, since it decides how many intensity blocks follow.
        if (sym is < 0 or > 4) throw src.Error($"Unknown symmetry indicator {sym} (0 to 4 allowed)");
        raw.Symmetry = (LdtSymmetry)sym;

        var mc = src.LineInt("number of C planes Mc");
        if (mc is < 1 or > 3600) throw src.Error($"Number of C planes {mc} out of range");
        // Dc and Dg are read only to move past them; the C and G angles are read in full further
        // down.
        src.LineNumber("C plane distance Dc");
        var ng = src.LineInt("number of G angles Ng");
        if (ng is < 2 or > 3600) throw src.Error($"Number of G angles {ng} out of range");
        src.LineNumber("G angle distance Dg");

        raw.ReportNumber = src.Line("measurement report number").Trim();
        raw.ProductName = src.Line("luminaire name").Trim();
        raw.ProductNumber = src.Line("luminaire number").Trim();
        raw.Filename = src.Line("file name").Trim();
        raw.DateAndOperator = src.Line("date / user").Trim();

        raw.Length = src.LineNumber("length / diameter of luminaire");
        raw.Width = src.LineNumber("width of luminaire");
        raw.Height = src.LineNumber("height of luminaire");
        raw.LeoLength = src.LineNumber("length / diameter of luminous area");
        raw.LeoWidth = src.LineNumber("width of luminous area");
        raw.LeoHeightC0 = src.LineNumber("height of luminous area C0");
        raw.LeoHeightC90 = src.LineNumber("height of luminous area C90");
        raw.LeoHeightC180 = src.LineNumber("height of luminous area C180");
        raw.LeoHeightC270 = src.LineNumber("height of luminous area C270");
        // Percent fields become fractions, so a DFF of 85 is stored as 0.85.
        raw.DownwardFluxFraction = src.LineNumber("downward flux fraction DFF") / 100.0;
        raw.LightOutputRatio = src.LineNumber("light output ratio LORL") / 100.0;
        raw.ConversionFactor = src.LineNumber("conversion factor");
        raw.Tilt = src.LineNumber("tilt during measurement");

        // Each set then takes six lines: count, lamp type, flux, colour temperature, CRI and
        // wattage.
        var sets = src.LineInt("number of lamp sets n");
        if (sets is < 1 or > 100) throw src.Error($"Number of lamp sets {sets} out of range");
        for (var i = 1; i <= sets; i++)
        {
            var lamp = new LampSet { Count = src.LineInt($"number of lamps of set {i}") };
            lamp.Name = src.Line($"type of lamps of set {i}").Trim();
            lamp.Flux = src.LineNumber($"luminous flux of set {i}");
            lamp.Cct = src.Line($"colour temperature of set {i}").Trim();
            lamp.Cri = ParseCri(src.Line($"colour rendering index of set {i}"));
            lamp.Watts = src.LineNumber($"wattage of set {i}");
            raw.LampSets.Add(lamp);
        }
        // Absolute mode and total flux come from the first set only; further sets are kept but add
        // nothing to TotalFlux.
        raw.IsAbsolute = raw.LampSets[0].Count < 0;
        raw.TotalFlux = raw.LampSets[0].Flux;

        // Exactly ten lines, one per direct ratio; DirectRatios must hold at least ten entries.
        for (var i = 0; i < 10; i++) raw.DirectRatios[i] = src.LineNumber($"direct ratio {i + 1}");

        var cAngles = new double[mc];
        // C angles are not checked for order here; a C angle stored twice is caught when the
        // planes are built.
        for (var i = 0; i < mc; i++) cAngles[i] = Std.CheckAngleRangeForC(src.LineNumber($"C angle {i + 1} of {mc}"));
        raw.GAngles = new double[ng];
        for (var i = 0; i < ng; i++)
        {
            raw.GAngles[i] = src.LineNumber($"G angle {i + 1} of {ng}");
            if (raw.GAngles[i] is < 0 or > 180 || (i > 0 && raw.GAngles[i] <= raw.GAngles[i - 1]))
                throw src.Error("G angles must rise within 0° to 180°");
        }

        // Mc1 and Mc2 are the 1-based first and last stored C planes of the EULUMDAT description.
        var (mc1, mc2) = raw.Symmetry switch
        {
            LdtSymmetry.Rotation => (1, 1),
            LdtSymmetry.C0C180 => (1, mc / 2 + 1),
            LdtSymmetry.C90C270 => (3 * mc / 4 + 1, 3 * mc / 4 + 1 + mc / 2),
            LdtSymmetry.C0C90 => (1, mc / 4 + 1),
            _ => (1, mc)
        };
        raw.DataRow = src.Row + 1;
        // Example with Mc 24 at 15°: C0C180 reads planes 1 to 13 (C0 to C180) and C0C90 reads 1 to
        // 7. C90C270 reads 19 to 31, where (k - 1) % mc wraps indices 18 to 30 onto C270 to C345
        // and then C0 to C90.
        for (var k = mc1; k <= mc2; k++)
        {
            // A rotational file stores its single plane at 0° whatever its first C angle is.
            var angle = raw.Symmetry == LdtSymmetry.Rotation ? 0.0 : cAngles[(k - 1) % mc];
            var values = new List<double>(ng);
            for (var g = 0; g < ng; g++)
            {
                var value = src.LineNumber($"intensity C{angle:0.##} G{raw.GAngles[g]:0.##}");
                if (value < 0) throw src.Error("Negative intensity");
                values.Add(value);
            }
            // A C angle repeated within the stored span, such as two lines of 0°, fails here.
            if (raw.Planes.Any(p => Math.Abs(p.Angle - angle) < 1e-6)) throw src.Error($"C plane {angle:0.##}° stands twice in the C angles");
            raw.Planes.Add(new Halfplane(angle, values));
        }
        // Only one plane is stored for rotation, so the full C angle list is kept in RotationGrid.
        if (raw.Symmetry == LdtSymmetry.Rotation && mc > 1) raw.RotationGrid = cAngles;
        return raw;
    }

    private static int ParseCri(string text)
    {
        // The field may hold a group such as "1B" instead of an index; a group gives 0.
        var t = text.Trim();
        if (t.StartsWith("Ra", StringComparison.OrdinalIgnoreCase)) t = t.Substring(2);
        // Example: "Ra80" gives 80 and "82.6" gives 83; a value outside 0 to 100, such as 120,
        // gives 0.
        return SourceText.TryParse(t, out var value) && value is >= 0 and <= 100 ? (int)Math.Round(value) : 0;
    }
}
