/*
 * Loads colorimetric reference tables from text resources embedded in the assembly into public
 * static fields: fourteen TCS arrays, the S0 to S2 arrays, the X, Y, Z and X10, Y10, Z10 arrays,
 * the K table, four CieXYZ coordinate tables and a list of packed RGB colour values. The static
 * constructor runs once, before any member is first used. It allocates the coordinate arrays and
 * the lists, then reads each resource through LoadEmbbededResource and parses it either as one
 * number per line or, for the coordinate tables, through ReadColourCoordinates. A missing or
 * malformed resource makes the constructor throw, and every later access then fails with a
 * TypeInitializationException.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Dial.PhotometrySuite.Core.MathFunctions;

namespace Dial.PhotometrySuite.Core.Public;

public static class CieStandards
{
    /// <summary>
    /// The readonly modifier only prevents reassigning the field; array elements and the contents
    /// of the TCS list can still be changed, and every caller shares the same instances.
    /// </summary>
    public static readonly double[] K;
    private static readonly List<uint> _rgbColours;
    public static readonly List<double[]> TCS;
    public static readonly double[] S0;
    public static readonly double[] S1;
    public static readonly double[] S2;
    public static readonly double[] X;
    public static readonly double[] Y;
    public static readonly double[] Z;
    public static readonly double[] X10;
    public static readonly double[] Y10;
    public static readonly double[] Z10;
    public static readonly CieXYZ[] BlackBody;
    public static readonly CieXYZ[] ColorSpace1932;
    public static readonly CieXYZ[] ColorSpace1960;
    public static readonly CieXYZ[] ColorSpace1976;

    static CieStandards()
    {
        _rgbColours = new List<uint>();
        TCS = new List<double[]>();
        // These sizes set how many rows each coordinate resource may hold: up to 700 for BlackBody
        // and 401 for each colour space table. Any further non-empty row throws
        // IndexOutOfRangeException.
        BlackBody = new CieXYZ[700];
        ColorSpace1932 = new CieXYZ[401];
        ColorSpace1960 = new CieXYZ[401];
        ColorSpace1976 = new CieXYZ[401];

        var a = Assembly.GetExecutingAssembly();

        // The order of these calls sets the list index: SPD_TCS01 lands at TCS[0] and SPD_TCS14 at
        // TCS[13]. Each line becomes one element. A trailing '\r' is accepted as trailing white
        // space by the parse, but an empty line, such as the one left by a final newline, throws
        // FormatException.
        TCS.Add(LoadEmbbededResource(a, "SPD_TCS01").Split('\n').Select(s => Convert.ToDouble(s, CultureInfo.InvariantCulture)).ToArray());
        TCS.Add(LoadEmbbededResource(a, "SPD_TCS02").Split('\n').Select(s => Convert.ToDouble(s, CultureInfo.InvariantCulture)).ToArray());
        TCS.Add(LoadEmbbededResource(a, "SPD_TCS03").Split('\n').Select(s => Convert.ToDouble(s, CultureInfo.InvariantCulture)).ToArray());
        TCS.Add(LoadEmbbededResource(a, "SPD_TCS04").Split('\n').Select(s => Convert.ToDouble(s, CultureInfo.InvariantCulture)).ToArray());
        TCS.Add(LoadEmbbededResource(a, "SPD_TCS05").Split('\n').Select(s => Convert.ToDouble(s, CultureInfo.InvariantCulture)).ToArray());
        TCS.Add(LoadEmbbededResource(a, "SPD_TCS06").Split('\n').Select(s => Convert.ToDouble(s, CultureInfo.InvariantCulture)).ToArray());
        TCS.Add(LoadEmbbededResource(a, "SPD_TCS07").Split('\n').Select(s => Convert.ToDouble(s, CultureInfo.InvariantCulture)).ToArray());
        TCS.Add(LoadEmbbededResource(a, "SPD_TCS08").Split('\n').Select(s => Convert.ToDouble(s, CultureInfo.InvariantCulture)).ToArray());
        TCS.Add(LoadEmbbededResource(a, "SPD_TCS09").Split('\n').Select(s => Convert.ToDouble(s, CultureInfo.InvariantCulture)).ToArray());
        TCS.Add(LoadEmbbededResource(a, "SPD_TCS10").Split('\n').Select(s => Convert.ToDouble(s, CultureInfo.InvariantCulture)).ToArray());
        TCS.Add(LoadEmbbededResource(a, "SPD_TCS11").Split('\n').Select(s => Convert.ToDouble(s, CultureInfo.InvariantCulture)).ToArray());
        TCS.Add(LoadEmbbededResource(a, "SPD_TCS12").Split('\n').Select(s => Convert.ToDouble(s, CultureInfo.InvariantCulture)).ToArray());
        TCS.Add(LoadEmbbededResource(a, "SPD_TCS13").Split('\n').Select(s => Convert.ToDouble(s, CultureInfo.InvariantCulture)).ToArray());
        TCS.Add(LoadEmbbededResource(a, "SPD_TCS14").Split('\n').Select(s => Convert.ToDouble(s, CultureInfo.InvariantCulture)).ToArray());

        // Parsed the same way as the TCS lines, so the length of each array comes from its
        // resource's line count and not from any constant in this class.
        S0 = LoadEmbbededResource(a, "SPD_Tageslicht_S0").Split('\n').Select(s => Convert.ToDouble(s, CultureInfo.InvariantCulture)).ToArray();
        S1 = LoadEmbbededResource(a, "SPD_Tageslicht_S1").Split('\n').Select(s => Convert.ToDouble(s, CultureInfo.InvariantCulture)).ToArray();
        S2 = LoadEmbbededResource(a, "SPD_Tageslicht_S2").Split('\n').Select(s => Convert.ToDouble(s, CultureInfo.InvariantCulture)).ToArray();

        X = LoadEmbbededResource(a, "SPD_StdBeobachter_X2").Split('\n').Select(s => Convert.ToDouble(s, CultureInfo.InvariantCulture)).ToArray();
        Y = LoadEmbbededResource(a, "SPD_StdBeobachter_Y2").Split('\n').Select(s => Convert.ToDouble(s, CultureInfo.InvariantCulture)).ToArray();
        Z = LoadEmbbededResource(a, "SPD_StdBeobachter_Z2").Split('\n').Select(s => Convert.ToDouble(s, CultureInfo.InvariantCulture)).ToArray();

        X10 = LoadEmbbededResource(a, "SPD_StdBeobachter_X10").Split('\n').Select(s => Convert.ToDouble(s, CultureInfo.InvariantCulture)).ToArray();
        Y10 = LoadEmbbededResource(a, "SPD_StdBeobachter_Y10").Split('\n').Select(s => Convert.ToDouble(s, CultureInfo.InvariantCulture)).ToArray();
        Z10 = LoadEmbbededResource(a, "SPD_StdBeobachter_Z10").Split('\n').Select(s => Convert.ToDouble(s, CultureInfo.InvariantCulture)).ToArray();

        K = LoadEmbbededResource(a, "Kalkulationstabelle_CCT").Split('\n').Select(s => Convert.ToDouble(s, CultureInfo.InvariantCulture)).ToArray();

        // Unlike the single-column tables above, ReadColourCoordinates skips blank lines, so these
        // resources may end with a newline.
        ReadColourCoordinates(BlackBody, LoadEmbbededResource(a, "BlackBody"));
        ReadColourCoordinates(ColorSpace1932, LoadEmbbededResource(a, "CieColourSpace1931"));
        ReadColourCoordinates(ColorSpace1960, LoadEmbbededResource(a, "CieColourSpace1960"));
        ReadColourCoordinates(ColorSpace1976, LoadEmbbededResource(a, "CieColourSpace1976"));

        // Each line must be a whole decimal number within int range, parsed with the invariant
        // culture. A blank line throws FormatException, and a value above int.MaxValue throws
        // OverflowException.
        foreach (var rgb in LoadEmbbededResource(a, "Colours").Split('\n'))
        {
            var colour = Convert.ToInt32(rgb, CultureInfo.InvariantCulture);

            // In an unchecked context the cast keeps all 32 bits, so a negative entry becomes a
            // large unsigned value: "-1" becomes 4294967295 (0xFFFFFFFF). Line order is preserved
            // in the list.
            _rgbColours.Add((uint)colour);
        }
    }

    /// <summary>
    /// Returns the same list the constructor filled, typed as a read-only collection, so callers
    /// can count and enumerate entries through it but cannot add any.
    /// </summary>
    public static IReadOnlyCollection<uint> RgbColours => _rgbColours;

    /// <summary>
    /// Load an embedded resource.
    /// </summary>
    /// <param name="a">Assembly to load the resource from.</param>
    /// <param name="path">Path to the resource specifying the resource's name.</param>
    /// <returns>Returns the resource as string.</returns>
    private static string LoadEmbbededResource(Assembly a, string path)
    {
        // Same lookup as in AnsiStandards, but without the "Ansi." segment. Example: "BlackBody"
        // resolves to "Dial.PhotometrySuite.Core.Resources.BlackBody.txt".
        using var stream = a.GetManifestResourceStream("Dial.PhotometrySuite.Core.Resources." + path + ".txt");
        using var reader = new StreamReader(stream!);
        return reader.ReadToEnd();
    }

    /// <summary>
    /// Helper method that converts a string to a List of CieXYZ coordinates.
    /// </summary>
    /// <param name="cieCoords">List of CieXYZ ccordinates that will be dynamically created.</param>
    /// <param name="fileContent">String that contains the colour tabular data.</param>
    private static void ReadColourCoordinates(CieXYZ[] cieCoords, string fileContent)
    {
        if (string.IsNullOrEmpty(fileContent))
        {
            throw new ArgumentOutOfRangeException(nameof(fileContent));
        }

        // The text is split once and reused. Row i maps to slot i, and blank rows leave their slot
        // at the default value.
        var splitted = fileContent.Split('\n');
        for (var i = 0; i < splitted.Length; i++)
        {
            var row = splitted[i];
            if (!string.IsNullOrEmpty(row))
            {
                // The tab separates x from y, and the '\r' split removes a CRLF line ending before
                // parsing.
                var columns = row.Split('\t', '\r');

                var x = Convert.ToDouble(columns[0], CultureInfo.InvariantCulture);
                var y = Convert.ToDouble(columns[1], CultureInfo.InvariantCulture);

                // The third constructor argument is always 1; only x and y are read from the row.
                cieCoords[i] = new CieXYZ(x, y, 1);
            }
        }
    }
}
