namespace Dial.PlugIns.Models.Enums
{
    /// <summary>
    /// Coarse light-colour buckets. Other catches any value outside the three named ones.
    /// </summary>
    public enum CalculatedLightColour
    {
        WarmWhite = 0,
        NeutralWhite = 1,
        DaylightWhite = 2,
        Other = 3
    }
}
