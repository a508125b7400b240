using Dial.PhotometrySuite.Import.Public;

namespace Dial.PhotometrySuite.Import;

/// <summary>
/// IES is told by its IESNA / IES: first line or a TILT= line; EULUMDAT by numbers in lines 2 to 7
/// (type, symmetry, C count and step, G count and step).
/// </summary>
internal sealed class FileTypeDetector : IFileTypeDetector
{
    public PhotometryFileType GetPhotometryTypeByContent(Stream stream)
    {
        if (stream == null) throw new ArgumentNullException(nameof(stream));
        var start = stream.CanSeek ? stream.Position : -1;
        try
        {
            return Classify(SourceText.Decode(ReadToEnd(stream)));
        }
        finally
        {
            if (start >= 0) stream.Position = start;
        }
    }

    public static byte[] ReadToEnd(Stream stream)
    {
        using var buffer = new MemoryStream();
        stream.CopyTo(buffer);
        return buffer.ToArray();
    }

    public static PhotometryFileType Classify(string[] lines)
    {
        var first = lines.Select(l => l.Trim()).FirstOrDefault(l => l.Length > 0) ?? string.Empty;
        if (first.StartsWith("IESNA", StringComparison.OrdinalIgnoreCase) || first.StartsWith("IES:", StringComparison.OrdinalIgnoreCase))
            return PhotometryFileType.Ies;
        if (lines.Any(l => l.TrimStart().StartsWith("TILT=", StringComparison.OrdinalIgnoreCase) || l.TrimStart().StartsWith("TILT =", StringComparison.OrdinalIgnoreCase)))
            return PhotometryFileType.Ies;
        if (lines.Length >= 7 && lines.Skip(1).Take(6).All(l => SourceText.TryParse(l, out _)))
            return PhotometryFileType.Ldt;
        return PhotometryFileType.Unknown;
    }
}
