namespace Dial.PhotometrySuite.Charts.DataInterface;

public enum SampleVisualisation
{
    Pixel, Cross, Circle, AxisProjection,

    /// <summary>
    /// A sample that belongs to a curve only and gets no mark of its own.
    /// </summary>
    None,

    // Names the charts use for the marks above.
    Off = None,
    BoFence = Cross,
    CrossMarker = Cross,
    Point = Circle,
    Symbol = Circle
}
