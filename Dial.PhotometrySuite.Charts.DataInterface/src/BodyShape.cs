namespace Dial.PhotometrySuite.Charts.DataInterface;

public enum BodyShape
{
    /// <summary>
    /// Undefined is 0, so a default-initialised value means no shape was chosen.
    /// </summary>
    Undefined = 0,
    Circle    = 1,
    Rectangle = 2,

    // Names the isolux chart uses.
    None = Undefined,
    Circular = Circle,
    Rectangular = Rectangle
}
