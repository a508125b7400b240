namespace Dial.PhotometrySuite.Charts.DataInterface;

public enum LineType
{
    /// <summary>
    /// Solid is the default; Dashed uses PathSettings.DashStyle.
    /// </summary>
    Solid,
    Dashed,

    // Names the charts use for the dashed line.
    Dash = Dashed,
    Dotted = Dashed
}
