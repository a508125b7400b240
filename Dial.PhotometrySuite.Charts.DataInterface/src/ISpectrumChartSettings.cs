/*
 * Adds a flag to fill the curve to the line plot settings of spectrum charts.
 */
namespace Dial.PhotometrySuite.Charts.DataInterface;

public interface ISpectrumChartSettings : ILinePlotSettings
{
    bool FillCurve { get; set; }
}
