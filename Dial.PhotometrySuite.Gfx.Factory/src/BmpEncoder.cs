using System.Runtime.InteropServices;
using SkiaSharp;

namespace Dial.PhotometrySuite.Gfx.Factory;

/// <summary>
/// Writes a bitmap as a BMP file, which SkiaSharp 2.88 cannot encode: a BITMAPINFOHEADER, 32 bits
/// per pixel uncompressed (BI_RGB), rows bottom up, each pixel blue, green, red and then alpha (not
/// premultiplied) in the fourth byte, which readers that know it use and others (GDI+) ignore. The
/// plain header is the one GDI+ and libgdiplus read; they refuse 32-bit bit-field headers.
/// </summary>
internal static class BmpEncoder
{
    private const int FileHeaderSize = 14;
    private const int InfoHeaderSize = 40;
    private const int BiRgb = 0;
    private const int PixelsPerMetreAt96Dpi = 3780;

    public static byte[] Encode(SKBitmap bitmap)
    {
        var width = bitmap.Width;
        var height = bitmap.Height;
        var info = new SKImageInfo(width, height, SKColorType.Bgra8888, SKAlphaType.Unpremul);
        var rowBytes = width * 4;
        var pixels = new byte[rowBytes * height];
        var handle = GCHandle.Alloc(pixels, GCHandleType.Pinned);
        try
        {
            using (var pixmap = bitmap.PeekPixels())
            {
                if (pixmap == null || !pixmap.ReadPixels(info, handle.AddrOfPinnedObject(), rowBytes))
                    throw new InvalidOperationException("The bitmap's pixels cannot be read as BGRA.");
            }
        }
        finally
        {
            handle.Free();
        }

        var dataOffset = FileHeaderSize + InfoHeaderSize;
        var file = new byte[dataOffset + pixels.Length];
        using (var writer = new BinaryWriter(new MemoryStream(file)))
        {
            // BITMAPFILEHEADER
            writer.Write((byte)'B');
            writer.Write((byte)'M');
            writer.Write(file.Length);
            writer.Write(0);
            writer.Write(dataOffset);
            // BITMAPINFOHEADER
            writer.Write(InfoHeaderSize);
            writer.Write(width);
            writer.Write(height); // positive: rows bottom up
            writer.Write((short)1);
            writer.Write((short)32);
            writer.Write(BiRgb);
            writer.Write(pixels.Length);
            writer.Write(PixelsPerMetreAt96Dpi);
            writer.Write(PixelsPerMetreAt96Dpi);
            writer.Write(0); // colours used: none (no palette)
            writer.Write(0); // important colours: all
            for (var row = height - 1; row >= 0; row--)
                writer.Write(pixels, row * rowBytes, rowBytes);
        }

        return file;
    }
}
