/*
 * Adds a cross line and the gamma grid step to the shared curve settings. The default constructor
 * fixes a 600 x 600 canvas. The copy constructor copies these four values after the base has
 * copied the shared ones.
 */
using Dial.PhotometrySuite.Charts.DataInterface;
using Dial.PhotometrySuite.Core.DataInterface;

namespace Dial.PhotometrySuite.Charts.DataImpl;

/// <summary>
/// Polar light distribution curve on 600 x 600 px with a grid ray every 30°.
/// </summary>
public class PolarLdcSettings : LdcSettings, IPolarLdcSettings
{
    public PolarLdcSettings() : base(600, 600)
    {
    }

    public PolarLdcSettings(IPolarLdcSettings other) : base(other)
    {
        ShowCrossLine = other.ShowCrossLine;
        CrossLineWidth = other.CrossLineWidth;
        CrossLineColor = other.CrossLineColor;
        GammaStepSize = other.GammaStepSize;
    }

    public bool ShowCrossLine { get; set; } = true;
    public double CrossLineWidth { get; set; } = 1;
    public DialColorWrapper CrossLineColor { get; set; } = DialColors.Black;
    public double GammaStepSize { get; set; } = 30;
}
