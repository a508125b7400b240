/*
 * Draws encoded image bytes scaled into the box given by X, Y, Width and Height, inside an
 * optional clip. The bytes are decoded again on every Draw call. The decoded image and its stream
 * are disposed only after the canvas state has been restored.
 */
using System.IO;
using Dial.PhotometrySuite.Gfx.Interface;
using Dial.PhotometrySuite.Gfx.Interface.Base;
using SkiaSharp;

namespace Dial.PhotometrySuite.Gfx.Bitmap;

public class Image : Dial.PhotometrySuite.Gfx.Interface.Base.Image
{
    public Image(int x, int y, int width, int height, byte[] stream, IClipPath clipPath = null) : base(x, y, width, height, stream, clipPath)
    {
    }

    public override void Draw(IGfxDevice gfx)
    {
        using (MemoryStream memoryStream = new MemoryStream(this.Stream))
        using (SKImage skImage = SKImage.FromEncodedData((Stream)memoryStream))
        {
            SKCanvas surface = (SKCanvas)gfx.Device;
            try
            {
                surface.Save();
                if (this.ClipPath != null)
                {
                    using (SKPath skPath = new SKPath())
                    {
                        ClippingPathFactory.SetupClippingPath(this.ClipPath.Shape, skPath);
                        surface.ClipPath(skPath, SKClipOperation.Intersect, false);
                    }
                }
                // DrawImage stretches the whole image to this rectangle, so the drawn aspect ratio
                // follows Width and Height rather than the source image.
                SKRect destination = SKRect.Create(this.X, this.Y, this.Width, this.Height);
                surface.DrawImage(skImage, destination);
            }
            finally
            {
                surface.Restore();
            }
        }
    }
}
