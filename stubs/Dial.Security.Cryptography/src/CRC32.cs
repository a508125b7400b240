// Stands in for Dial.Security.Cryptography.CRC32 of the maker's library: CRC-32 (IEEE 802.3,
// reflected polynomial 0xEDB88320) over a text's UTF-8 bytes, as MD5Hash reads text.
using System.Text;

namespace Dial.Security.Cryptography;

public static class CRC32
{
    private static readonly uint[] Table = CreateTable();

    /// <summary>The checksum of the text's UTF-8 bytes (null counts as empty), as a signed int.</summary>
    public static int ComputeInt(string text)
    {
        var crc = 0xFFFFFFFFu;
        foreach (var b in Encoding.UTF8.GetBytes(text ?? ""))
        {
            crc = Table[(crc ^ b) & 0xFF] ^ (crc >> 8);
        }

        return unchecked((int)~crc);
    }

    private static uint[] CreateTable()
    {
        var table = new uint[256];
        for (var n = 0u; n < 256; n++)
        {
            var c = n;
            for (var k = 0; k < 8; k++)
            {
                c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
            }

            table[n] = c;
        }

        return table;
    }
}
