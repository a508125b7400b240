namespace Dial.PhotometrySuite.Core.DataInterface;

/// <summary>
/// Horizontal alignment of a text in its box.
/// </summary>
public enum TextAlignment
{
    Left = 0,
    Center = 1,
    Right = 2,

    // Names the callers use for the values above.
    Start = Left,
    LeftTxtAlign = Left,
    CENTER = Center,
    Centre = Center,
    Middle = Center,
    CenterTxtAlign = Center,

    /// <summary>
    /// Used for dimension labels, which sit centred on their dimension line.
    /// </summary>
    TOP = Center
}
