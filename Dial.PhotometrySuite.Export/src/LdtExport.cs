/*
 * Writes photometry data as EULUMDAT with one field per line: the header, the lamp sets, ten
 * direct ratios, every C and G angle, and the intensities of the planes chosen by
 * PlaneSelection.ForLdt. That call also supplies the symmetry number that gets written. The shared
 * Format helpers handle the checks, the value formatting and the encoding.
 */
using System.Text;
using Dial.PhotometrySuite.Core.Public;
using Dial.PhotometrySuite.Export.Public;
using static Dial.PhotometrySuite.Export.Format;

namespace Dial.PhotometrySuite.Export;

/// <summary>
/// EULUMDAT line layout, one field per line. Intensities stay in cd/klm of the first lamp set,
/// whose flux is the distribution's total flux; absolute data keep a negative lamp count.
/// </summary>
internal sealed class LdtExport : ILdtExport
{
    public byte[] ExportAsByteArray(IPhotometryData data, Encoding encoding)
    {
        CheckData(data);
        var c = data.CAngles;
        var g = data.GAngles;
        var (symmetry, planes) = PlaneSelection.ForLdt(c, data.Symmetry);

        // Fractions are written as percentages, so 0.45 becomes 45, and a conversion factor of 0
        // is written as 1.
        var lines = new List<string>
        {
            Text(data.Manufacturer),
            ((int)data.Geometry).ToString(),
            ((int)symmetry).ToString(),
            c.Length.ToString(),
            Number(data.CIncrement),
            g.Length.ToString(),
            Number(data.GIncrement),
            Text(data.ReportNumber),
            Text(data.ArticleDescription),
            Text(data.ArticleNumber),
            Text(data.Filename),
            Text(data.Operator),
            Number(data.LuminaireLength),
            Number(data.LuminaireWidth),
            Number(data.LuminaireHeight),
            Number(data.LeoLength),
            Number(data.LeoWidth),
            Number(data.LeoHeightC0),
            Number(data.LeoHeightC90),
            Number(data.LeoHeightC180),
            Number(data.LeoHeightC270),
            Number(data.DownwardFluxFraction * 100),
            Number(data.LightOutputRatio * 100),
            Number(data.ConversionFactor == 0 ? 1.0 : data.ConversionFactor),
            Number(data.TiltDuringMeasurement)
        };

        var equipments = data.Equipments;
        var totalFlux = data.ReadModel.Leos[0].TotalFlux;
        lines.Add(Math.Max(1, equipments.Count).ToString());
        // At least one lamp set is always written, so an empty equipment list still gives one set
        // with count 1. For any i above 0 the list holds more than i entries, so e is not null
        // there.
        for (var i = 0; i < Math.Max(1, equipments.Count); i++)
        {
            var e = i < equipments.Count ? equipments[i] : null;
            var count = e?.Count ?? 1;
            // With absolute photometry the first set gets a negative count of magnitude at least
            // 1: 2 gives -2 and 0 gives -1.
            if (i == 0 && data.IsAbsolutePhotometry) count = -Math.Max(1, Math.Abs(count));
            lines.Add(count.ToString());
            lines.Add(Text(e?.LampName));
            // The first set carries the flux the intensity table refers to.
            lines.Add(Number(i == 0 ? totalFlux : e!.LuminousFlux));
            lines.Add(Text(e?.CCT));
            lines.Add(e is { CRI: > 0 } ? e.CRI.ToString() : string.Empty);
            lines.Add(Number(e?.ConnectedLoad ?? 0));
        }

        var ratios = data.DirectRatios ?? Array.Empty<double>();
        // Writes exactly ten ratio lines: missing entries are written as 0 and entries past the
        // tenth are dropped.
        for (var i = 0; i < 10; i++) lines.Add(Number(i < ratios.Length ? ratios[i] : 0));
        lines.AddRange(c.Select(Number));
        lines.AddRange(g.Select(Number));
        var intensities = data.Intensities;
        // All C angles are listed above, but only the selected planes' rows follow, each holding
        // g.Length values starting at intensities[plane * g.Length].
        foreach (var plane in planes)
        {
            for (var j = 0; j < g.Length; j++) lines.Add(Number(intensities[plane * g.Length + j]));
        }
        return ToBytes(lines, encoding);
    }
}
