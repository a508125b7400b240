namespace Dial.PhotometrySuite.Core.DataInterface;

/// <summary>
/// Which point of a text's box its position names: a horizontal edge (Left, Right) and a vertical
/// one (Top, Bottom), each centred when its flag is missing. The drawing back ends test the flags
/// with HasFlag.
/// </summary>
[Flags]
public enum BoxOrigin
{
    Center = 0,
    Left = 1,
    Right = 2,
    Top = 4,
    Bottom = 8,

    // Names the callers use, each for one combination of the flags above.
    CENTER = Center,
    Middle = Center,
    MiddleCenter = Center,
    HorizontalCentered = Center,
    CenterLeft = Left,
    CENTER_LEFT = Left,
    LeftCenter = Left,
    MiddleLeft = Left,
    CenterRight = Right,
    CenterTop = Top,
    TopCenter = Top,
    LeftTop = Left | Top,
    TopLeft = Left | Top,
    UpperLeft = Left | Top,
    RightTop = Right | Top,
    TopRight = Right | Top,
    LeftBottom = Left | Bottom,
    LowerLeft = Left | Bottom,

    /// <summary>
    /// Left, with the text set below its point (the bitmap back end moves LowerLeft texts down).
    /// </summary>
    LeftCenterBelow = Left | Bottom,

    /// <summary>
    /// The text stands on its point.
    /// </summary>
    BASELINE = Bottom
}
