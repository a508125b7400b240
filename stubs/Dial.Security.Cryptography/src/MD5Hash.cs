// Stands in for Dial.Security.Cryptography.MD5Hash of the maker's library: MD5 over the BCL's
// System.Security.Cryptography.MD5, written as 32 lower-case hexadecimal digits.
using System.Security.Cryptography;
using System.Text;

namespace Dial.Security.Cryptography;

public static class MD5Hash
{
    /// <summary>The hash of the text's UTF-8 bytes.</summary>
    public static string ComputeHash(string text) => ComputeHash(Encoding.UTF8.GetBytes(text ?? ""));

    public static string ComputeHash(byte[] data)
    {
        using var md5 = MD5.Create();
        return ToHex(md5.ComputeHash(data));
    }

    public static string ComputeHash(Stream stream)
    {
        using var md5 = MD5.Create();
        return ToHex(md5.ComputeHash(stream));
    }

    public static string ComputeFileHash(string path)
    {
        using var stream = File.OpenRead(path);
        return ComputeHash(stream);
    }

    /// <summary>Whether two hashes are the same text, upper and lower case alike when <paramref name="ignoreCase"/>.</summary>
    public static bool Compare(string hash, string other, bool ignoreCase) =>
        string.Compare(hash, other, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal) == 0;

    private static string ToHex(byte[] hash)
    {
        var text = new StringBuilder(hash.Length * 2);
        foreach (var b in hash)
        {
            text.Append(b.ToString("x2"));
        }

        return text.ToString();
    }
}
