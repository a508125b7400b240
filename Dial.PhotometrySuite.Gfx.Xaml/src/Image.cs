/*
 * Emits a bitmap as a XAML Image whose Source is a base64 data URI declared as PNG, placed at X
 * and Y with its Width and Height. When a clip path is set, the image is wrapped in a Canvas whose
 * Clip points to the clip path's Id as a StaticResource.
 */
using Dial.PhotometrySuite.Gfx.Interface;
using System.Text;

namespace Dial.PhotometrySuite.Gfx.Xaml;

public class Image : Interface.Base.Image
{
    public Image(int x, int y, int width, int height, byte[] stream, IClipPath clipPath = null) : base(x, y, width, height, stream, clipPath) { }

    public override void Draw(IGfxDevice gfx)
    {
        // A null byte stream is rejected before any markup is appended, so no partial element
        // lands in the builder.
        if (Stream is null)
            throw new ArgumentNullException(nameof(Stream));

        // Both branches encode the stream the same way and differ only in the Canvas wrapper,
        // whose doubled braces print literal braces to form Clip='{StaticResource id}'.
        if (ClipPath is null)
        {
            ((StringBuilder)gfx.Device).AppendLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "<Image Canvas.Left='{0}' Canvas.Top='{1}' Width='{2}' Height='{3}' Source='data:image/png;base64,{4}' />", X, Y, Width, Height, Convert.ToBase64String(Stream)));
        }
        else
        {
            // A clipped image stands in a canvas at the origin, so the clip geometry keeps the
            // coordinates of the picture.
            ((StringBuilder)gfx.Device).AppendLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "<Canvas Clip='{{StaticResource {5}}}'><Image Canvas.Left='{0}' Canvas.Top='{1}' Width='{2}' Height='{3}' Source='data:image/png;base64,{4}' /></Canvas>", X, Y, Width, Height, Convert.ToBase64String(Stream), ClipPath.Id));
        }
    }
}
