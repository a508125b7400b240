/*
 * Chooses what the light distribution table shows: luminance, or luminous intensity as absolute or
 * relative values.
 */
namespace Dial.PhotometrySuite.Charts.DataInterface;

public enum LightDistributionRepresentation
{
    LuminanceTable = 0,
    LuminousIntensityTableAbsolute = 1,
    LuminousIntensityTableRelative = 2,

    // Names the data table chart uses.
    AbsoluteValues = LuminousIntensityTableAbsolute,
    /// <summary>
    /// AbsoluteValues and RelativeValues are aliases for the two luminous intensity tables.
    /// </summary>
    RelativeValues = LuminousIntensityTableRelative
}
