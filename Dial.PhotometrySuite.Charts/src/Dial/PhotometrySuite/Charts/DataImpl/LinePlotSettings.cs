/*
 * Holds the settings of three axes, the abscissa, the major and the minor axis. Each axis has the
 * same six properties: minimum, maximum, step count, sub-step count, digits and caption. The class
 * also holds how samples are drawn. Derived charts set the abscissa and the major axis through the
 * two helpers, and the minor axis only through its properties, since it has no helper.
 */
using Dial.PhotometrySuite.Charts.DataInterface;
using Dial.PhotometrySuite.Core.DataInterface;

namespace Dial.PhotometrySuite.Charts.DataImpl;

/// <summary>
/// What the line plot charts share: the limits, step counts, digits and captions of the abscissa,
/// the major and the minor axis, and how samples are marked. Each chart sets its own axes.
/// </summary>
public abstract class LinePlotSettings : Settings, ILinePlotSettings
{
    protected LinePlotSettings(int width, int height) : base(width, height)
    {
        // Set after the base constructor, so it replaces whatever colour the base chose.
        CoordSysColor = DialColors.LightGray;
    }

    /// <summary>
    /// Copies all 21 properties of this level, the sample colour and pen width, the three groups of
    /// six axis values and the sample visualisation, after the base has copied its own.
    /// </summary>
    protected LinePlotSettings(ILinePlotSettings other) : base(other)
    {
        SampleColor = other.SampleColor;
        SamplePenWidth = other.SamplePenWidth;
        MinLimitAbcissa = other.MinLimitAbcissa;
        MaxLimitAbcissa = other.MaxLimitAbcissa;
        StepCountAbcissa = other.StepCountAbcissa;
        SubStepCountAbcissa = other.SubStepCountAbcissa;
        DigitsAbcissa = other.DigitsAbcissa;
        TextForAbcissa = other.TextForAbcissa;
        MinLimitMajorAxis = other.MinLimitMajorAxis;
        MaxLimitMajorAxis = other.MaxLimitMajorAxis;
        StepCountMajorAxis = other.StepCountMajorAxis;
        SubStepCountMajorAxis = other.SubStepCountMajorAxis;
        DigitsMajorAxis = other.DigitsMajorAxis;
        TextForMajorAxis = other.TextForMajorAxis;
        MinLimitMinorAxis = other.MinLimitMinorAxis;
        MaxLimitMinorAxis = other.MaxLimitMinorAxis;
        StepCountMinorAxis = other.StepCountMinorAxis;
        SubStepCountMinorAxis = other.SubStepCountMinorAxis;
        DigitsMinorAxis = other.DigitsMinorAxis;
        TextForMinorAxis = other.TextForMinorAxis;
        SampleVisualisation = other.SampleVisualisation;
    }

    public DialColorWrapper SampleColor { get; set; } = DialColors.Black;
    public double SamplePenWidth { get; set; } = 1;

    public double MinLimitAbcissa { get; set; }
    /// <summary>
    /// Every axis defaults to 0 to 1 with 5 steps. If the steps split the range evenly, each step
    /// spans 0.2.
    /// </summary>
    public double MaxLimitAbcissa { get; set; } = 1;
    public int StepCountAbcissa { get; set; } = 5;
    public int SubStepCountAbcissa { get; set; } = 1;
    public int DigitsAbcissa { get; set; } = 1;
    public string TextForAbcissa { get; set; } = string.Empty;

    public double MinLimitMajorAxis { get; set; }
    public double MaxLimitMajorAxis { get; set; } = 1;
    public int StepCountMajorAxis { get; set; } = 5;
    public int SubStepCountMajorAxis { get; set; } = 1;
    public int DigitsMajorAxis { get; set; } = 1;
    public string TextForMajorAxis { get; set; } = string.Empty;

    public double MinLimitMinorAxis { get; set; }
    public double MaxLimitMinorAxis { get; set; } = 1;
    public int StepCountMinorAxis { get; set; } = 5;
    public int SubStepCountMinorAxis { get; set; } = 1;
    public int DigitsMinorAxis { get; set; } = 1;
    public string TextForMinorAxis { get; set; } = string.Empty;

    public SampleVisualisation SampleVisualisation { get; set; } = SampleVisualisation.Circle;

    /// <summary>
    /// Sets all six abscissa values in one call, so a caller cannot leave the group half updated.
    /// Nothing checks that min is less than max or that the counts are positive.
    /// </summary>
    protected void SetAbcissa(double min, double max, int steps, int subSteps, int digits, string text)
    {
        MinLimitAbcissa = min;
        MaxLimitAbcissa = max;
        StepCountAbcissa = steps;
        SubStepCountAbcissa = subSteps;
        DigitsAbcissa = digits;
        TextForAbcissa = text;
    }

    /// <summary>
    /// The same for the major axis. The minor axis has no such helper.
    /// </summary>
    protected void SetMajorAxis(double min, double max, int steps, int subSteps, int digits, string text)
    {
        MinLimitMajorAxis = min;
        MaxLimitMajorAxis = max;
        StepCountMajorAxis = steps;
        SubStepCountMajorAxis = subSteps;
        DigitsMajorAxis = digits;
        TextForMajorAxis = text;
    }
}
