/*
 * Builds an IES LM-63-2002 text from photometry data and returns it encoded. It writes the keyword
 * lines, then TILT=NONE, then two lines of counts, scale and dimensions. After these come the
 * vertical angles, the horizontal angles and one candela block per selected C plane.
 * PlaneSelection.ForIes picks the horizontal angles and plane indices to write, and the Format
 * helpers Text, Number, CheckData and ToBytes check the data, format the values and encode the
 * lines.
 */
using System.Text;
using Dial.PhotometrySuite.Core.Public;
using Dial.PhotometrySuite.Export.Public;
using static Dial.PhotometrySuite.Export.Format;

namespace Dial.PhotometrySuite.Export;

/// <summary>
/// IES LM-63-2002 with TILT=NONE, photometric type C and units in metres. Candela are the model's
/// cd/klm times the total flux over 1000; absolute data get lumens per lamp -1.
/// </summary>
internal sealed class IesExport : IIesExport
{
    private const int ValuesPerLine = 10;
    private static readonly string[] Written = { "TEST", "TESTLAB", "ISSUEDATE", "MANUFAC", "LUMCAT", "LUMINAIRE", "LAMP", "TESTDATE" };
    private static readonly string[] Internal = { "FORMAT", "TEXT", "TILT", "MORE" };

    private readonly ReferenceSystem _referenceSystem;

    public IesExport(ReferenceSystem referenceSystem)
    {
        _referenceSystem = referenceSystem;
    }

    public byte[] ExportAsByteArray(IPhotometryData data, Encoding encoding)
    {
        CheckData(data);
        var metadata = data.ReadModel.Metadata;
        var equipments = data.Equipments;
        var lamp = equipments.Count > 0 ? equipments[0] : null;

        var lines = new List<string>
        {
            "IESNA:LM-63-2002",
            "[TEST] " + Text(metadata.ReportNumber),
            "[TESTLAB] " + Text(metadata.Laboratory),
            "[ISSUEDATE] " + Text(data.Operator),
            "[MANUFAC] " + Text(data.Manufacturer),
            "[LUMCAT] " + Text(data.ArticleNumber),
            "[LUMINAIRE] " + Text(data.ArticleDescription),
            "[LAMP] " + Text(lamp?.LampName)
        };
        if (!string.IsNullOrWhiteSpace(metadata.MeasuringDate)) lines.Add("[TESTDATE] " + Text(metadata.MeasuringDate));
        foreach (var item in metadata.RawInformation ?? new Dictionary<string, List<string>>())
        {
            // Keys already written above and the keys in Internal are skipped, as are keys with no
            // values. The first value goes on the key's own line and each further value on a
            // [MORE] line, so two values give [KEY] a and then [MORE] b.
            if (Written.Contains(item.Key) || Internal.Contains(item.Key) || item.Value.Count == 0) continue;
            lines.Add($"[{item.Key}] {Text(item.Value[0])}");
            lines.AddRange(item.Value.Skip(1).Select(v => "[MORE] " + Text(v)));
        }
        lines.Add("TILT=NONE");

        var totalFlux = data.ReadModel.Leos[0].TotalFlux;
        // The first equipment's count is used without its sign and is at least 1, so -3 gives 3
        // and a missing lamp or a count of 0 gives 1; 2000 lm over 2 lamps writes 1000 lumens per
        // lamp.
        var lamps = Math.Max(1, Math.Abs(lamp?.Count ?? 1));
        var lumensPerLamp = data.IsAbsolutePhotometry ? -1.0 : totalFlux / lamps;
        // Luminous opening in metres; a circle (LDT width 0) is written as negative width = length.
        var length = data.LeoLength / 1000.0;
        var width = data.LeoWidth / 1000.0;
        if (width == 0 && length > 0) width = length = -length;
        var height = new[] { data.LeoHeightC0, data.LeoHeightC90, data.LeoHeightC180, data.LeoHeightC270 }.Max() / 1000.0;

        var c = data.CAngles;
        var g = data.GAngles;
        var (angles, planes) = PlaneSelection.ForIes(c, data.Symmetry);
        lines.Add(string.Join(" ", lamps.ToString(), Number(lumensPerLamp), "1", g.Length.ToString(), angles.Length.ToString(),
            ((int)_referenceSystem).ToString(), "2", Number(width), Number(length), Number(height)));
        lines.Add("1 1 " + Number(lamp?.ConnectedLoad ?? 0));
        lines.AddRange(Wrap(g));
        lines.AddRange(Wrap(angles));
        var intensities = data.Intensities;
        foreach (var plane in planes)
            lines.AddRange(Wrap(Enumerable.Range(0, g.Length).Select(j => intensities[plane * g.Length + j] * totalFlux / 1000.0)));
        return ToBytes(lines, encoding);
    }

    private static IEnumerable<string> Wrap(IEnumerable<double> values)
    {
        var list = values.ToList();
        // Writes ten values per line, so 25 values give lines of 10, 10 and 5, and no values give
        // no line.
        for (var i = 0; i < list.Count; i += ValuesPerLine)
            yield return string.Join(" ", list.Skip(i).Take(ValuesPerLine).Select(Number));
    }
}
