using Dial.PhotometrySuite.Charts.DataInterface;

namespace Dial.PhotometrySuite.Charts.DataImpl;

/// <summary>
/// Relative spectral distribution on 800 x 500 px: 380 to 780 nm against 0 to 1, the area under
/// the curve filled with the spectral colours.
/// </summary>
public class SpectrumChartSettings : LinePlotSettings, ISpectrumChartSettings
{
    public SpectrumChartSettings() : this("Wavelength [nm]", "Relative spectral distribution", true)
    {
    }

    public SpectrumChartSettings(string textForAbcissa, string textForMajorAxis, bool fillCurve) : base(800, 500)
    {
        SetAbcissa(380, 780, 8, 1, 0, textForAbcissa);
        SetMajorAxis(0, 1, 5, 1, 1, textForMajorAxis);
        FillCurve = fillCurve;
    }

    protected SpectrumChartSettings(int width, int height) : base(width, height)
    {
    }

    public SpectrumChartSettings(ISpectrumChartSettings other) : base(other)
    {
        FillCurve = other.FillCurve;
    }

    public bool FillCurve { get; set; }
}
