namespace Dial.PhotometrySuite.Gfx.Interface;

/// <summary>
/// A rendered picture in its back end's form: an SKBitmap for PNG and BMP, a string for SVG and
/// XAML.
/// </summary>
public interface IBitmapWrapper
{
    object WrappedBitmap { get; }
}
