/*
 * Prepares values for the export writers: numbers are rounded to four decimals in invariant
 * culture, text is flattened to one line, and lines are joined with CR LF and encoded. CheckData
 * rejects data without a full intensity table.
 */
using System.Globalization;
using System.Text;
using Dial.PhotometrySuite.Core.Public;

namespace Dial.PhotometrySuite.Export;

/// <summary>
/// Number and text formatting shared by the writers: invariant culture, at most four decimals,
/// CR LF line ends.
/// </summary>
internal static class Format
{
    public static string Number(double value)
    {
        var text = Math.Round(value, 4).ToString("0.####", CultureInfo.InvariantCulture);
        // A small negative such as -0.00001 rounds to "-0", which is written as "0".
        return text == "-0" ? "0" : text;
    }

    public static string Text(string? value) => (value ?? string.Empty).Replace("\r", " ").Replace("\n", " ").Trim();

    /// <summary>
    /// The last line also gets a CR LF.
    /// </summary>
    public static byte[] ToBytes(IEnumerable<string> lines, Encoding encoding) => encoding.GetBytes(string.Join("\r\n", lines) + "\r\n");

    public static void CheckData(IPhotometryData data)
    {
        if (data == null) throw new ArgumentNullException(nameof(data));
        // The table must hold exactly CCount × GCount values, e.g. 24 C planes by 37 angles need
        // 888.
        if (data.CCount == 0 || data.GCount == 0 || data.Intensities.Length != data.CCount * data.GCount)
            throw new ArgumentException("The photometry data hold no complete intensity table.", nameof(data));
    }
}
