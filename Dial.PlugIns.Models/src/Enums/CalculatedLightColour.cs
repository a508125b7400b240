/*
 * Classifies light colour into four values; the lowercase names and Unknown are aliases with the
 * same numbers, so both spellings parse alike.
 */
namespace Dial.PlugIns.Models.Enums
{
    public enum CalculatedLightColour
    {
        WarmWhite = 0,
        NeutralWhite = 1,
        DaylightWhite = 2,
        Other = 3,

        // Names the light colour detector returns.
        warmwhite = WarmWhite,
        neutralwhite = NeutralWhite,
        daylightwhite = DaylightWhite,
        Unknown = Other
    }
}
