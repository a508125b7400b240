using Landeno.PhotometrySuite.Core.DataInterface;

namespace Landeno.PhotometrySuite.Charts.DataInterface;

public interface IColourVectorChartSettings : ILinePlotSettings
{
    /// <summary>
    /// Test and reference series each have their own colour, stroke width and legend text.
    /// </summary>
    LandenoColorWrapper    TestColour           { get; set; }
    double              StrokeWidthTest      { get; set; }
    LandenoColorWrapper    ReferenceColour      { get; set; }
    double              StrokeWidthReference { get; set; }
    ColourVectorStyle   ColourVectorStyle    { get; set; }
    string              TextForTestSpectrum  { get; set; }
    string              TextForRefernceSpectrum { get; set; }
}
