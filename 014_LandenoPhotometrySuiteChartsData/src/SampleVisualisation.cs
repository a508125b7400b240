namespace Dial.PhotometrySuite.Charts.DataInterface;

public enum SampleVisualisation
{
    Pixel, Cross, Circle, AxisProjection
}
