// Stands in for Dial.Graphics.Imaging of the maker's library: scaling an image and turning images
// into bytes and back, over System.Drawing.
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace Dial.Graphics;

public static class Imaging
{
    /// <summary>A new bitmap of exactly <paramref name="width"/> x <paramref name="height"/> pixels, drawn high-quality from the source.</summary>
    public static Image ScaleImage(Image image, int width, int height)
    {
        var result = new Bitmap(width, height);
        result.SetResolution(image.HorizontalResolution, image.VerticalResolution);
        using var canvas = System.Drawing.Graphics.FromImage(result);
        canvas.InterpolationMode = InterpolationMode.HighQualityBicubic;
        canvas.PixelOffsetMode = PixelOffsetMode.HighQuality;
        using var attributes = new ImageAttributes();
        attributes.SetWrapMode(WrapMode.TileFlipXY);
        canvas.DrawImage(image, new Rectangle(0, 0, width, height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attributes);
        return result;
    }

    /// <summary>The image the bytes hold (any format GDI+ reads); the image keeps its stream open, as GDI+ requires.</summary>
    public static Image ByteToImage(byte[] bytes) => Image.FromStream(new MemoryStream(bytes));

    /// <summary>The image's bytes in its own file format, or PNG for an image made in memory.</summary>
    public static byte[] ImageToByte(Image image)
    {
        var format = ImageCodecInfo.GetImageEncoders().Any(c => c.FormatID == image.RawFormat.Guid) ? image.RawFormat : ImageFormat.Png;
        using var stream = new MemoryStream();
        image.Save(stream, format);
        return stream.ToArray();
    }
}
