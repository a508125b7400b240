namespace Dial.PhotometrySuite.Charts.DataInterface;

/// <summary>
/// Settings of the TM-30 fidelity/gamut chart (Rf on the abscissa, Rg on the major axis); the
/// chart reads only the line plot settings.
/// </summary>
public interface IRfRgChartSettings : ILinePlotSettings
{
}
