using Dial.PhotometrySuite.Charts.DataInterface;
using Dial.PhotometrySuite.Core.DataInterface;

namespace Dial.PhotometrySuite.Charts.DataImpl;

/// <summary>
/// CIE chromaticity diagrams on 600 x 650 px: x 0 to 0.8 and y 0 to 0.9 for the 1931 diagram (the
/// UCS diagrams have fixed axes), the colours inside the spectral locus, the Planckian locus and
/// the measured coordinates marked.
/// </summary>
public class CieChromaticityChartSettings : SpectrumChartSettings, ICieChromaticityChartSettings
{
    public CieChromaticityChartSettings() : base(600, 650)
    {
        SetAbcissa(0, 0.8, 8, 2, 1, "x");
        SetMajorAxis(0, 0.9, 9, 2, 1, "y");
        FillCurve = true;
    }

    public CieChromaticityChartSettings(ICieChromaticityChartSettings other) : base(other)
    {
        DrawBlackBody = other.DrawBlackBody;
        DrawHighlights = other.DrawHighlights;
        BlackBodyPenWidth = other.BlackBodyPenWidth;
        BlackBodyPenColor = other.BlackBodyPenColor;
    }

    public bool DrawBlackBody { get; set; } = true;
    public bool DrawHighlights { get; set; } = true;
    public double BlackBodyPenWidth { get; set; } = 1;
    public DialColorWrapper BlackBodyPenColor { get; set; } = DialColors.Black;
}
