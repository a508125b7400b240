namespace Dial.PhotometrySuite.Charts.DataInterface;

public enum LumPosition
{
    Undefined = 0,
    Center    = 1,
    Left      = 2,
    Right     = 3,
    Top       = 4,
    Bottom    = 5,

    // The name the isolux chart uses for no position chosen.
    None = Undefined,
}
