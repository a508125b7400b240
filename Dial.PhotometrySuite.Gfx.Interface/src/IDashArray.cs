namespace Dial.PhotometrySuite.Gfx.Interface;

/// <summary>
/// A dash pattern: Solid length on, Gap length off.
/// </summary>
public interface IDashArray
{
    double Solid { get; set; }

    double Gap { get; set; }

    object Transform();
}
