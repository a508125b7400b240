using Dial.PhotometrySuite.Charts.DataInterface;
using Dial.PhotometrySuite.Core.DataInterface;

namespace Dial.PhotometrySuite.Charts.DataImpl;

/// <summary>
/// The sky (Tregenza) transmission chart: 600 x 600 px (the size the chart fixes), the 145 patch
/// values as given (0 to 1; the chart turns them into percent), rings every 10° of zenith angle and
/// a colour table of ten 10 % bands from blue to red.
/// </summary>
public class HemisphericalTransmissionChartSettings : Settings, IHemisphericalTransmissionChartSettings
{
    public HemisphericalTransmissionChartSettings(double[] transmissionValues, bool drawInterpolated = false) : base(600, 600)
    {
        TransmissionValues = transmissionValues;
        DrawInterpolated = drawInterpolated;
    }

    public HemisphericalTransmissionChartSettings(IHemisphericalTransmissionChartSettings other) : base(other)
    {
        ShowValueUnit = other.ShowValueUnit;
        ShowColourTable = other.ShowColourTable;
        DrawInterpolated = other.DrawInterpolated;
        TransmissionText = other.TransmissionText;
        ThetaValues = (double[])other.ThetaValues.Clone();
        TransmissionValues = (double[])other.TransmissionValues.Clone();
        ColorTable = new List<Tuple<DialColorWrapper, double, double>>(other.ColorTable);
    }

    public bool ShowValueUnit { get; set; } = true;
    public bool ShowColourTable { get; set; } = true;
    public bool DrawInterpolated { get; }
    public string TransmissionText { get; set; } = "Transmission";

    /// <summary>
    /// Zenith angles of the rings, 0° to 80° in steps of 10°; the outer circle is 90°.
    /// </summary>
    public double[] ThetaValues { get; } = Enumerable.Range(0, 9).Select(i => i * 10.0).ToArray();

    public double[] TransmissionValues { get; }

    public List<Tuple<DialColorWrapper, double, double>> ColorTable { get; } = Enumerable.Range(0, 10)
        .Select(i => Tuple.Create(Ramp(i / 9.0), i * 10.0, i * 10.0 + 10.0))
        .ToList();

    /// <summary>
    /// Blue (0) over green to red (1).
    /// </summary>
    private static DialColorWrapper Ramp(double t)
    {
        var red = t < 0.5 ? 0 : (t - 0.5) * 2;
        var green = t < 0.5 ? t * 2 : (1 - t) * 2;
        var blue = t < 0.5 ? 1 - t * 2 : 0;
        return new DialColorWrapper((byte)(255 * red), (byte)(255 * green), (byte)(255 * blue));
    }
}
