/*
 * Line plot settings for the colour vector chart: a colour and stroke width each for test and
 * reference, the vector style, and legend texts.
 */
using Dial.PhotometrySuite.Core.DataInterface;

namespace Dial.PhotometrySuite.Charts.DataInterface;

public interface IColourVectorChartSettings : ILinePlotSettings
{
    DialColorWrapper    TestColour           { get; set; }
    double              StrokeWidthTest      { get; set; }
    DialColorWrapper    ReferenceColour      { get; set; }
    double              StrokeWidthReference { get; set; }
    /// <summary>
    /// Chooses a normalized gamut, an absolute gamut, or each test colour; Absolute and Coordinates
    /// are aliases.
    /// </summary>
    ColourVectorStyle   ColourVectorStyle    { get; set; }
    string              TextForTestSpectrum  { get; set; }
    string              TextForRefernceSpectrum { get; set; }
}
