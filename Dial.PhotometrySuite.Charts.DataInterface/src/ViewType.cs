namespace Dial.PhotometrySuite.Charts.DataInterface;

public enum ViewType
{
    /// <summary>
    /// Top is the default view.
    /// </summary>
    Top,
    Side,
    Front,

    // Names the view chart uses.
    TOP_VIEW = Top,
    SIDE_VIEW = Side,
    FRONT_VIEW = Front
}
