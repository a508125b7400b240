using Dial.PhotometrySuite.Core.DataInterface;

namespace Dial.PhotometrySuite.Charts.DataInterface;

public interface IAnsiBinningChartSettings : ILinePlotSettings
{
    /// <summary>
    /// Step7 and Step4 are separate stroke colours, each paired with its own legend text below.
    /// </summary>
    public DialColorWrapper Step7StrokeColour { get; set; }

    public DialColorWrapper Step4StrokeColour { get; set; }

    public string Step7LegendText { get; set; }

    public string Step4LegendText { get; set; }

    // Should we only highlight coords of potentially defective data points?
    public bool HighlightCoords { get; set; }

    // Should we add midpoints at halfway points in between logarithmic steps?
    public bool ShowMidPoints { get; set; }

    // Should three-quarter for brightness and 25 and 75 percentiles for color-coordinates get filled?
    public bool FillColourSpaces { get; set; }
}
