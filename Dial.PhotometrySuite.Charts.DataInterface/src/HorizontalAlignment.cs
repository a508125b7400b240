namespace Dial.PhotometrySuite.Charts.DataInterface;

public enum HorizontalAlignment
{
    /// <summary>
    /// Left is 0 and is therefore the default alignment.
    /// </summary>
    Left   = 0,
    Center = 1,
    Right  = 2,

    // The name the view chart uses.
    LEFT = Left
}
