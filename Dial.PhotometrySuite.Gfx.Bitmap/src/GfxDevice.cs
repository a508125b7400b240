/*
 * Bundles an SKCanvas with a viewport origin and size behind IGfxDevice. The Draw methods here
 * cast Device back to SKCanvas, so Device must hold one; all values are fixed at construction.
 */
using Dial.PhotometrySuite.Gfx.Interface;
using SkiaSharp;

namespace Dial.PhotometrySuite.Gfx.Bitmap;

internal class GfxDevice : IGfxDevice
{
    public GfxDevice(SKCanvas canvas, int viewportX, int viewportY, int width, int height)
    {
        this.Device = canvas;
        this.ViewportX = viewportX;
        this.ViewportY = viewportY;
        this.Width = width;
        this.Height = height;
    }

    public int ViewportX { get; }

    public int ViewportY { get; }

    public int Width { get; }

    public int Height { get; }

    public object Device { get; }
}
