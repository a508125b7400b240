namespace Dial.PhotometrySuite.Charts.DataInterface;

public enum ConeColumnDescriptionAlignment
{
    /// <summary>
    /// InsideLegend is the first member and therefore the default value.
    /// </summary>
    InsideLegend,
    InsideChart,

    // Names the cone chart uses: descriptions below the cones in the legend, or on top inside the
    // chart.
    BottomLeft = InsideLegend,
    OnTop = InsideChart
}
