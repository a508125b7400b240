using Dial.PhotometrySuite.Charts.DataInterface;

namespace Dial.PhotometrySuite.Charts.DataImpl;

/// <summary>
/// TM-30 Rf/Rg chart on 600 x 600 px: Rf 50 to 100 against Rg 60 to 140.
/// </summary>
public class RfRgChartSettings : LinePlotSettings, IRfRgChartSettings
{
    public RfRgChartSettings() : base(600, 600)
    {
        SetAbcissa(50, 100, 5, 1, 0, "Fidelity index Rf");
        SetMajorAxis(60, 140, 8, 1, 0, "Gamut index Rg");
    }

    public RfRgChartSettings(IRfRgChartSettings other) : base(other)
    {
    }
}
