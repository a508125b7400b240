namespace Dial.PhotometrySuite.Charts.DataInterface;

public enum ViewType
{
    /// <summary>
    /// Top is the default view.
    /// </summary>
    Top,
    Side,
    Front
}
