namespace Dial.PhotometrySuite.Charts.DataInterface;

public enum VerticalAlignment
{
    /// <summary>
    /// Top is the default; there is no bottom option.
    /// </summary>
    Top, Center,

    // The name the view chart uses.
    TOP = Top
}
