/*
 * Holds the settings of the ANSI binning chart. The default constructor fixes the 800 x 650 px
 * canvas and the x and y axis ranges. The copy constructor lets the line plot base copy the shared
 * settings, then takes over the seven chart-specific properties.
 */
using Dial.PhotometrySuite.Charts.DataInterface;
using Dial.PhotometrySuite.Core.DataInterface;

namespace Dial.PhotometrySuite.Charts.DataImpl;

/// <summary>
/// ANSI C78.377 quadrangles on 800 x 650 px: x 0.28 to 0.52 and y 0.28 to 0.44, 7-step
/// quadrangles in black and 4-step ones in blue, centres labelled, measured coordinates marked.
/// </summary>
public class AnsiBinningChartSettings : LinePlotSettings, IAnsiBinningChartSettings
{
    public AnsiBinningChartSettings() : base(800, 650)
    {
        SetAbcissa(0.28, 0.52, 8, 1, 2, "x");
        SetMajorAxis(0.28, 0.44, 8, 1, 2, "y");
    }

    /// <summary>
    /// The property initializers set the defaults first, and each line below then overwrites one of
    /// them with the other settings' value. A property added to this class stays at its default in
    /// copies unless it is also copied here.
    /// </summary>
    public AnsiBinningChartSettings(IAnsiBinningChartSettings other) : base(other)
    {
        Step7StrokeColour = other.Step7StrokeColour;
        Step4StrokeColour = other.Step4StrokeColour;
        Step7LegendText = other.Step7LegendText;
        Step4LegendText = other.Step4LegendText;
        HighlightCoords = other.HighlightCoords;
        ShowMidPoints = other.ShowMidPoints;
        FillColourSpaces = other.FillColourSpaces;
    }

    public DialColorWrapper Step7StrokeColour { get; set; } = DialColors.Black;
    public DialColorWrapper Step4StrokeColour { get; set; } = DialColors.Blue;
    public string Step7LegendText { get; set; } = "7-step SDCM quadrangles";
    public string Step4LegendText { get; set; } = "4-step SDCM quadrangles";
    public bool HighlightCoords { get; set; } = true;
    public bool ShowMidPoints { get; set; } = true;
    public bool FillColourSpaces { get; set; } = true;
}
