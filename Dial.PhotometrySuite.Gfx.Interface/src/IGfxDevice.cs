namespace Dial.PhotometrySuite.Gfx.Interface;

/// <summary>
/// What a shape draws on: the back end's surface (Device) and the view box it shows.
/// </summary>
public interface IGfxDevice
{
    int ViewportX { get; }

    int ViewportY { get; }

    int Width { get; }

    int Height { get; }

    /// <summary>
    /// The back end's own surface: an SKCanvas for bitmaps, a StringBuilder for XAML and SVG.
    /// </summary>
    object Device { get; }
}
