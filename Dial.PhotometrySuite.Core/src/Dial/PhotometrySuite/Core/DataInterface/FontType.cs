namespace Dial.PhotometrySuite.Core.DataInterface;

/// <summary>
/// The drawing layer draws every type other than Normal in italics; all names the callers use
/// stand for the upright type.
/// </summary>
public enum FontType
{
    Normal = 0,

    // Names the callers use for the value above.
    NORMAL = Normal,
    Regular = Normal,
    NormalSans = Normal,
    Proportional = Normal
}
