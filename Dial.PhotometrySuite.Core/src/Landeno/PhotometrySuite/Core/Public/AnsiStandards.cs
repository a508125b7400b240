/*
 * Loads ANSI C78 chromaticity tables from text resources embedded in the assembly into twenty
 * six-element CieXYZ arrays, one per nominal temperature and step count, and exposes them as
 * static get-only properties. The static constructor allocates every array first, then for each
 * one reads the matching resource through LoadEmbbededResource and passes the text to
 * ReadColourCoordinates, which fills that array in place. All of this runs once, before the first
 * access to any property. If a resource is missing or malformed, the exception surfaces as a
 * TypeInitializationException and the class stays unusable for the rest of the process.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using Dial.PhotometrySuite.Core.MathFunctions;

namespace Dial.PhotometrySuite.Core.Public;

public static class AnsiStandards
{
    static AnsiStandards()
    {
        // Each array has six slots, so each resource may hold at most six rows; a seventh
        // non-empty line would index past the end inside ReadColourCoordinates.
        C78_2200K_4StepSDCM = new CieXYZ[6];
        C78_2500K_4StepSDCM = new CieXYZ[6];
        C78_2700K_4StepSDCM = new CieXYZ[6];
        C78_3000K_4StepSDCM = new CieXYZ[6];
        C78_3500K_4StepSDCM = new CieXYZ[6];
        C78_4000K_4StepSDCM = new CieXYZ[6];
        C78_4500K_4StepSDCM = new CieXYZ[6];
        C78_5000K_4StepSDCM = new CieXYZ[6];
        C78_5700K_4StepSDCM = new CieXYZ[6];
        C78_6500K_4StepSDCM = new CieXYZ[6];

        C78_2200K_7StepSDCM = new CieXYZ[6];
        C78_2500K_7StepSDCM = new CieXYZ[6];
        C78_2700K_7StepSDCM = new CieXYZ[6];
        C78_3000K_7StepSDCM = new CieXYZ[6];
        C78_3500K_7StepSDCM = new CieXYZ[6];
        C78_4000K_7StepSDCM = new CieXYZ[6];
        C78_4500K_7StepSDCM = new CieXYZ[6];
        C78_5000K_7StepSDCM = new CieXYZ[6];
        C78_5700K_7StepSDCM = new CieXYZ[6];
        C78_6500K_7StepSDCM = new CieXYZ[6];

        // Resources are looked up in the assembly that contains this class, whichever assembly
        // first touches a property.
        var a = Assembly.GetExecutingAssembly();

        // The arrays must already exist at this point, because ReadColourCoordinates writes into
        // the array it is given rather than returning a new one.
        ReadColourCoordinates(C78_2200K_4StepSDCM, LoadEmbbededResource(a, "AnsiC78_2200K4Step"));
        ReadColourCoordinates(C78_2500K_4StepSDCM, LoadEmbbededResource(a, "AnsiC78_2500K4Step"));
        ReadColourCoordinates(C78_2700K_4StepSDCM, LoadEmbbededResource(a, "AnsiC78_2700K4Step"));
        ReadColourCoordinates(C78_3000K_4StepSDCM, LoadEmbbededResource(a, "AnsiC78_3000K4Step"));
        ReadColourCoordinates(C78_3500K_4StepSDCM, LoadEmbbededResource(a, "AnsiC78_3500K4Step"));
        ReadColourCoordinates(C78_4000K_4StepSDCM, LoadEmbbededResource(a, "AnsiC78_4000K4Step"));
        ReadColourCoordinates(C78_4500K_4StepSDCM, LoadEmbbededResource(a, "AnsiC78_4500K4Step"));
        ReadColourCoordinates(C78_5000K_4StepSDCM, LoadEmbbededResource(a, "AnsiC78_5000K4Step"));
        ReadColourCoordinates(C78_5700K_4StepSDCM, LoadEmbbededResource(a, "AnsiC78_5700K4Step"));
        ReadColourCoordinates(C78_6500K_4StepSDCM, LoadEmbbededResource(a, "AnsiC78_6500K4Step"));

        ReadColourCoordinates(C78_2200K_7StepSDCM, LoadEmbbededResource(a, "AnsiC78_2200K7Step"));
        ReadColourCoordinates(C78_2500K_7StepSDCM, LoadEmbbededResource(a, "AnsiC78_2500K7Step"));
        ReadColourCoordinates(C78_2700K_7StepSDCM, LoadEmbbededResource(a, "AnsiC78_2700K7Step"));
        ReadColourCoordinates(C78_3000K_7StepSDCM, LoadEmbbededResource(a, "AnsiC78_3000K7Step"));
        ReadColourCoordinates(C78_3500K_7StepSDCM, LoadEmbbededResource(a, "AnsiC78_3500K7Step"));
        ReadColourCoordinates(C78_4000K_7StepSDCM, LoadEmbbededResource(a, "AnsiC78_4000K7Step"));
        ReadColourCoordinates(C78_4500K_7StepSDCM, LoadEmbbededResource(a, "AnsiC78_4500K7Step"));
        ReadColourCoordinates(C78_5000K_7StepSDCM, LoadEmbbededResource(a, "AnsiC78_5000K7Step"));
        ReadColourCoordinates(C78_5700K_7StepSDCM, LoadEmbbededResource(a, "AnsiC78_5700K7Step"));
        ReadColourCoordinates(C78_6500K_7StepSDCM, LoadEmbbededResource(a, "AnsiC78_6500K7Step"));
    }

    /// <summary>
    /// Each getter returns the same array instance on every call, so element writes by one caller
    /// are visible to all others.
    /// </summary>
    public static CieXYZ[] C78_2200K_4StepSDCM { get; }
    public static CieXYZ[] C78_2500K_4StepSDCM { get; }
    public static CieXYZ[] C78_2700K_4StepSDCM { get; }
    public static CieXYZ[] C78_3000K_4StepSDCM { get; }
    public static CieXYZ[] C78_3500K_4StepSDCM { get; }
    public static CieXYZ[] C78_4000K_4StepSDCM { get; }
    public static CieXYZ[] C78_4500K_4StepSDCM { get; }
    public static CieXYZ[] C78_5000K_4StepSDCM { get; }
    public static CieXYZ[] C78_5700K_4StepSDCM { get; }
    public static CieXYZ[] C78_6500K_4StepSDCM { get; }

    public static CieXYZ[] C78_2200K_7StepSDCM { get; }
    public static CieXYZ[] C78_2500K_7StepSDCM { get; }
    public static CieXYZ[] C78_2700K_7StepSDCM { get; }
    public static CieXYZ[] C78_3000K_7StepSDCM { get; }
    public static CieXYZ[] C78_3500K_7StepSDCM { get; }
    public static CieXYZ[] C78_4000K_7StepSDCM { get; }
    public static CieXYZ[] C78_4500K_7StepSDCM { get; }
    public static CieXYZ[] C78_5000K_7StepSDCM { get; }
    public static CieXYZ[] C78_5700K_7StepSDCM { get; }
    public static CieXYZ[] C78_6500K_7StepSDCM { get; }

    /// <summary>
    /// Load an embedded resource.
    /// </summary>
    /// <param name="a">Assembly to load the resource from.</param>
    /// <param name="path">Path to the resource specifying the resource's name.</param>
    /// <returns>Returns the resource as string.</returns>
    private static string LoadEmbbededResource(Assembly a, string path)
    {
        // Example: "AnsiC78_2700K4Step" resolves to
        // "Dial.PhotometrySuite.Core.Resources.Ansi.AnsiC78_2700K4Step.txt". A wrong name
        // yields a null stream, and the StreamReader then throws.
        using var stream = a.GetManifestResourceStream("Dial.PhotometrySuite.Core.Resources.Ansi." + path + ".txt");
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
        // A null or empty resource text is rejected before any parsing, with an exception that
        // names fileContent.
        if (string.IsNullOrEmpty(fileContent))
        {
            throw new ArgumentOutOfRangeException(nameof(fileContent));
        }

        // Row i of the text fills slot i of the array, so a blank line, including the empty piece
        // after a final newline, leaves its slot at the default CieXYZ value instead of moving
        // later rows up.
        for (var i = 0; i < fileContent.Split('\n').Length; i++)
        {
            var row = fileContent.Split('\n')[i];
            if (!string.IsNullOrEmpty(row))
            {
                // Splitting on '\r' as well as tab strips the carriage return of CRLF files.
                // Example: "0.5\t0.4\r" gives "0.5", "0.4" and "", so x = 0.5 and y = 0.4; extra
                // columns are ignored, and a row without a tab throws when columns[1] is read.
                var columns = row.Split('\t', '\r');

                // The invariant culture makes '.' the decimal separator whatever the machine's
                // regional settings; text that is not a number throws FormatException.
                var x = Convert.ToDouble(columns[0], CultureInfo.InvariantCulture);
                var y = Convert.ToDouble(columns[1], CultureInfo.InvariantCulture);

                // Only x and y come from the file; the third constructor argument is always 1.
                cieCoords[i] = new CieXYZ(x, y, 1);
            }
        }
    }
}
