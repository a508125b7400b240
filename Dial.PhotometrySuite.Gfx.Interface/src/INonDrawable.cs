namespace Dial.PhotometrySuite.Gfx.Interface;

/// <summary>
/// Something a viewport holds but does not draw in its own place: a gradient or clip path among
/// the definitions, or a shape that a clip path is made of. Transform gives its back end's form.
/// </summary>
public interface INonDrawable
{
    object Transform();
}
