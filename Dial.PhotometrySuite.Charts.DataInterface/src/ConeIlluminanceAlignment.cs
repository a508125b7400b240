namespace Dial.PhotometrySuite.Charts.DataInterface;

public enum ConeIlluminanceAlignment
{
    /// <summary>
    /// RightInOwnColumn is the first member and therefore the default value.
    /// </summary>
    RightInOwnColumn,
    LeftInOwnColumn,
    CenteredInsideCones,

    // The name the cone chart uses.
    Centered = CenteredInsideCones
}
