namespace Dial.PhotometrySuite.Gfx.Interface;

/// <summary>
/// A shape of a viewport's children: Draw puts it on the device. Every shape can also serve as the
/// outline of a clip path, hence INonDrawable.
/// </summary>
public interface IDrawable : INonDrawable
{
    void Draw(IGfxDevice gfx);
}
