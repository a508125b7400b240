namespace Dial.PhotometrySuite.Gfx.Factory;

/// <summary>
/// The output format of a picture, which also picks the drawing back end.
/// </summary>
public enum GfxFormat
{
    Png,
    Bmp,
    Svg,
    Xaml
}
