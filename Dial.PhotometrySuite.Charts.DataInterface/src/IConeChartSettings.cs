/*
 * Settings for the cone chart, combining the common chart settings with the photometry header
 * settings. It adds column texts for beam angle, height, diameter and illuminance, flags that show
 * values or set them in bold, the planes to draw, a step mode and count, two alignments and a unit
 * system.
 */
using System.Collections.Generic;
using Dial.PhotometrySuite.Core.DataInterface;

namespace Dial.PhotometrySuite.Charts.DataInterface;

public interface IConeChartSettings : ISettings, IPhotometryBased
{
    double                         OtherFlux         { get; set; }
    /// <summary>
    /// StepSize below chooses between Automatic and UserDefined stepping; this property holds the
    /// step count.
    /// </summary>
    int                            StepCount         { get; set; }
    double                         Height            { get; set; }
    bool                           ShowPlaneLegend   { get; set; }
    string                         TextForBeamAngle  { get; set; }
    string                         TextForHeightDistance  { get; set; }
    string                         TextForConeDiameter    { get; set; }
    string                         TextForIlluminance     { get; set; }
    bool                           ShowDiameterValues { get; set; }
    bool                           ShowHeightValues { get; set; }
    bool                           ShowDiameterValuesInBold { get; set; }
    bool                           ShowIlluminanceValuesInBold { get; set; }
    /// <summary>
    /// Each entry describes one plane: its angle, pen width, path and fill colours, dash pattern
    /// and line type.
    /// </summary>
    List<PathSettings>             PlaneConfiguration { get; set; }
    ConeStepSize                   StepSize           { get; set; }
    /// <summary>
    /// Centered is this enum's alias for placing illuminance values inside the cones.
    /// </summary>
    ConeIlluminanceAlignment       IlluminanceAlignment         { get; set; }
    /// <summary>
    /// BottomLeft and OnTop are this enum's aliases for placing column descriptions in the legend
    /// or inside the chart.
    /// </summary>
    ConeColumnDescriptionAlignment ColumnDescriptionAlignment   { get; set; }
    SystemOfUnits                  UnitSystem         { get; set; }
}
