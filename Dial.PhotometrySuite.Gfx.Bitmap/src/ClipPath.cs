/*
 * Holds a named clip shape; the drawing classes pass its Shape to ClippingPathFactory to build the
 * SkiaSharp clip, and Transform yields null.
 */
using Dial.PhotometrySuite.Gfx.Interface;

namespace Dial.PhotometrySuite.Gfx.Bitmap;

public sealed class ClipPath : IClipPath, INonDrawable
{
    public ClipPath(string id, INonDrawable shape)
    {
        this.Id = id;
        this.Shape = shape;
    }

    public string Id { get; set; }

    public INonDrawable Shape { get; set; }

    public object Transform()
    {
        return null;
    }
}
