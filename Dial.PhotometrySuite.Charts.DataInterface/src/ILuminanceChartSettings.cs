/*
 * Declares the settings a luminance chart reads on top of the shared ISettings: display toggles, a
 * hint text, an integer luminance value and line styles for each plane.
 */
using System.Collections.Generic;

namespace Dial.PhotometrySuite.Charts.DataInterface;

public interface ILuminanceChartSettings : ISettings
{
    string HintTextForIndirectOnly { get; set; }
    bool                 ShowValueUnit             { get; set; }
    bool                 ShowAngles                { get; set; }
    bool                 ShowLuminance             { get; set; }
    bool                 ShowPlanesLegend          { get; set; }
    /// <summary>
    /// CustomLuminance is an integer luminance value for the chart.
    /// </summary>
    int                  CustomLuminance           { get; set; }
    /// <summary>
    /// Each entry styles one plane, which its PathSettings.Angle picks out.
    /// </summary>
    List<PathSettings>   PlaneConfiguration        { get; set; }
}
