/*
 * Carries the StringBuilder that the shapes' Draw methods append markup to, exposed as an untyped
 * Device object, together with viewport offset and size values fixed at construction.
 */
using Dial.PhotometrySuite.Gfx.Interface;
using System.Text;

namespace Dial.PhotometrySuite.Gfx.Xaml;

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

    /// <summary>
    /// Shapes cast this back to StringBuilder, so any other object here makes their Draw throw
    /// InvalidCastException.
    /// </summary>
    public object Device { get; }
}
