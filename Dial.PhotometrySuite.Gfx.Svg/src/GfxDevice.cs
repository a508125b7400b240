using Dial.PhotometrySuite.Gfx.Interface;
using System.Text;

namespace Dial.PhotometrySuite.Gfx.Svg;

/// <summary>
/// Holds the StringBuilder the shapes append their elements to, and the view box drawn.
/// </summary>
internal class GfxDevice : IGfxDevice
{
    public GfxDevice(StringBuilder builder, int viewportX, int viewportY, int width, int height)
    {
        Device = builder;
        ViewportX = viewportX;
        ViewportY = viewportY;
        Width = width;
        Height = height;
    }

    public int ViewportX { get; }

    public int ViewportY { get; }

    public int Width { get; }

    public int Height { get; }

    public object Device { get; }
}
