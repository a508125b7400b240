// Stands in for Dial.Security.Cryptography.SHA256Hash of the maker's library: SHA-256 over the
// BCL's System.Security.Cryptography.SHA256, written as 64 lower-case hexadecimal digits.
using System.Security.Cryptography;
using System.Text;

namespace Dial.Security.Cryptography;

public static class SHA256Hash
{
    /// <summary>The hash of the text's UTF-8 bytes.</summary>
    public static string ComputeHash(string text)
    {
        using var sha256 = SHA256.Create();
        var hash = sha256.ComputeHash(Encoding.UTF8.GetBytes(text ?? ""));
        var hex = new StringBuilder(hash.Length * 2);
        foreach (var b in hash)
        {
            hex.Append(b.ToString("x2"));
        }

        return hex.ToString();
    }
}
