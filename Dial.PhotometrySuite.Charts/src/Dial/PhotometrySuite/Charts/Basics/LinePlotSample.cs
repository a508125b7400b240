/*
 * An immutable sample holding data coordinates, a colour and how RenderPoints marks it; ToString
 * shows the coordinates to two decimals with the colour and visualisation.
 */
using Dial.PhotometrySuite.Charts.DataInterface;
using Dial.PhotometrySuite.Core.DataInterface;

namespace Dial.PhotometrySuite.Charts.Basics;

internal struct LinePlotSample(double x, double y, DialColorWrapper color, SampleVisualisation visualisation)
{
    public double X { get; } = x;
    public double Y { get; } = y;
    public DialColorWrapper Colour { get; } = color;
    public SampleVisualisation SampleVisualisation { get; } = visualisation;

    public override string ToString()
    {
        return $"({X:F2}, {Y:F2}) > {Colour} {SampleVisualisation}";
    }
}
