using Dial.PhotometrySuite.Gfx.Interface;

namespace Dial.PhotometrySuite.Gfx.Factory;

/// <summary>
/// A rendered picture as its back end gives it (IViewport.Transform): an SKBitmap for PNG and BMP,
/// the document string for SVG and XAML.
/// </summary>
public class BitmapWrapper : IBitmapWrapper
{
    public BitmapWrapper(object wrappedBitmap)
    {
        WrappedBitmap = wrappedBitmap;
    }

    public object WrappedBitmap { get; }
}
