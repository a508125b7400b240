/*
 * Settings for line plots with an abscissa, a major axis and a minor axis. Each axis gets minimum
 * and maximum limits, step and sub step counts, digits and a label text. Samples get a colour, a
 * pen width and a mark style.
 */
using Dial.PhotometrySuite.Core.DataInterface;

namespace Dial.PhotometrySuite.Charts.DataInterface;

public interface ILinePlotSettings : ISettings
{
    DialColorWrapper SampleColor { get; set; }
    double           SamplePenWidth { get; set; }

    double MinLimitAbcissa { get; set; }
    double MaxLimitAbcissa { get; set; }
    int    StepCountAbcissa { get; set; }

    int    SubStepCountAbcissa { get; set; }
    int    DigitsAbcissa { get; set; }
    string TextForAbcissa { get; set; }

    double MinLimitMajorAxis { get; set; }
    double MaxLimitMajorAxis { get; set; }
    int    StepCountMajorAxis { get; set; }
    int    SubStepCountMajorAxis { get; set; }
    int    DigitsMajorAxis { get; set; }
    string TextForMajorAxis { get; set; }
   
    double MinLimitMinorAxis { get; set; }
    double MaxLimitMinorAxis { get; set; }
    int    StepCountMinorAxis { get; set; }
    int    SubStepCountMinorAxis { get; set; }
    int    DigitsMinorAxis { get; set; }
    string TextForMinorAxis { get; set; }

    /// <summary>
    /// Chooses the mark drawn at each sample; None draws no mark of its own.
    /// </summary>
    SampleVisualisation SampleVisualisation { get; set;  }
}
