namespace Dial.PhotometrySuite.Charts.DataInterface;

public enum ColourVectorStyle
{
    /// <summary>
    /// NormalizedGamut is 0 and is therefore the default style.
    /// </summary>
    NormalizedGamut = 0,
    AbsoluteGamut   = 1,
    EachTestColour  = 2,

    // Names the colour vector chart uses.
    Absolute = AbsoluteGamut,
    Coordinates = EachTestColour,
}
