/*
 * Converts a row-major array of RGBA colour wrappers into PNG bytes. Each wrapper becomes an
 * SKColor, the colours fill an SKBitmap of the given size, and that bitmap is encoded as PNG.
 */
using System.Linq;
using Dial.PhotometrySuite.Core.DataInterface;
using SkiaSharp;

namespace Dial.PhotometrySuite.Charts.Spectral_CIE;

internal static class BitmapFactory
{
    public static byte[] GetBitmapFromPixelAsByteArray(int width, int height, DialColorWrapper[] pixel)
    {
        var imageInformation = new SKImageInfo(width, height);
        var skColors = pixel.Select(landenoColorWrapper => new SKColor(landenoColorWrapper.Red, landenoColorWrapper.Green, landenoColorWrapper.Blue, landenoColorWrapper.Alpha)).ToList();

        using var skBitmap = new SKBitmap(imageInformation);
        // The array is read in row-major order, so entry i lands at row i / width and column i %
        // width. It is expected to hold width * height entries.
        skBitmap.Pixels = skColors.ToArray();
        using var imageFromBitmap = SKImage.FromBitmap(skBitmap);
        using SKData data = imageFromBitmap.Encode(SKEncodedImageFormat.Png, 100);
        return data.ToArray();
    }
}
