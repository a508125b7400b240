/*
 * Settings of the TM-30 colour vector chart: the default constructor fixes both axes, and the copy
 * constructor lets the base copy its part before taking each own property from the source.
 */
using Dial.PhotometrySuite.Charts.DataInterface;
using Dial.PhotometrySuite.Core.DataInterface;

namespace Dial.PhotometrySuite.Charts.DataImpl;

/// <summary>
/// TM-30 colour vector graphic on 600 x 700 px: the normalized gamuts of test (red) and reference
/// (black) source with the shift vectors, both axes -40 to 40.
/// </summary>
public class ColourVectorChartSettings : LinePlotSettings, IColourVectorChartSettings
{
    public ColourVectorChartSettings() : base(600, 700)
    {
        SetAbcissa(-40, 40, 8, 1, 0, "a'");
        // Same arguments as the abscissa apart from the label, so a' and b' cover the same range.
        SetMajorAxis(-40, 40, 8, 1, 0, "b'");
    }

    /// <summary>
    /// A property added to this class has to be added here too, or copies keep its initializer
    /// value instead of the source's.
    /// </summary>
    public ColourVectorChartSettings(IColourVectorChartSettings other) : base(other)
    {
        TestColour = other.TestColour;
        StrokeWidthTest = other.StrokeWidthTest;
        ReferenceColour = other.ReferenceColour;
        StrokeWidthReference = other.StrokeWidthReference;
        ColourVectorStyle = other.ColourVectorStyle;
        TextForTestSpectrum = other.TextForTestSpectrum;
        TextForRefernceSpectrum = other.TextForRefernceSpectrum;
    }

    public DialColorWrapper TestColour { get; set; } = DialColors.Red;
    public double StrokeWidthTest { get; set; } = 2;
    public DialColorWrapper ReferenceColour { get; set; } = DialColors.Black;
    public double StrokeWidthReference { get; set; } = 1;
    public ColourVectorStyle ColourVectorStyle { get; set; } = ColourVectorStyle.NormalizedGamut;
    public string TextForTestSpectrum { get; set; } = "Test source";
    public string TextForRefernceSpectrum { get; set; } = "Reference source";
}
