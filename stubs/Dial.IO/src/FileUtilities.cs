// Stands in for Dial.IO.FileUtilities of the maker's library: version strings ("a.b.c.d") and
// whole-file byte helpers.
using System.Text.RegularExpressions;

namespace Dial.IO;

public static class FileUtilities
{
    private static readonly Regex LeadingNumber = new(@"^\s*(\d+)");

    /// <summary>
    /// The four numbers of a version "a.b.c.d"; missing parts, and parts without a leading number
    /// (an empty or null version), count 0. Text after a part's digits ("0+build") is ignored.
    /// </summary>
    public static int[] VersionToInts(string version)
    {
        var parts = (version ?? "").Split('.');
        var numbers = new int[Math.Max(4, parts.Length)];
        for (var i = 0; i < parts.Length; i++)
        {
            var match = LeadingNumber.Match(parts[i]);
            numbers[i] = match.Success && int.TryParse(match.Groups[1].Value, out var n) ? n : 0;
        }

        return numbers;
    }

    /// <summary>1 when <paramref name="version"/> is newer than <paramref name="other"/>, -1 when older, else 0.</summary>
    public static int CompareVersion(this string version, string other)
    {
        var a = VersionToInts(version);
        var b = VersionToInts(other);
        for (var i = 0; i < Math.Max(a.Length, b.Length); i++)
        {
            var x = i < a.Length ? a[i] : 0;
            var y = i < b.Length ? b[i] : 0;
            if (x != y)
            {
                return x > y ? 1 : -1;
            }
        }

        return 0;
    }

    /// <summary>Writes <paramref name="bytes"/> to <paramref name="path"/>, replacing the file.</summary>
    public static void BytesToFile(this byte[] bytes, string path) => File.WriteAllBytes(path, bytes);

    public static byte[] FileToBytes(string path) => File.ReadAllBytes(path);
}
