/*
 * Spectrum chart settings for the CIE chromaticity chart, adding whether to draw the black body
 * curve and the highlights.
 */
using Dial.PhotometrySuite.Core.DataInterface;

namespace Dial.PhotometrySuite.Charts.DataInterface;

public interface ICieChromaticityChartSettings : ISpectrumChartSettings
{
    bool                    DrawBlackBody     { get; set; }
    bool                    DrawHighlights    { get; set; }
    /// <summary>
    /// Pen width and colour used for the black body curve.
    /// </summary>
    double                  BlackBodyPenWidth { get; set; }
    DialColorWrapper        BlackBodyPenColor { get; set; }
}
