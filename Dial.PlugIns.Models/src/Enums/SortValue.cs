namespace Dial.PlugIns.Models.Enums
{
    /// <summary>
    /// Field a result list is sorted by. The values are explicit, so changing them alters the
    /// meaning of any stored number.
    /// </summary>
    public enum SortValue
    {
        /// <summary>
        /// Article name
        /// </summary>
        Name = 0,
        /// <summary>
        /// Article number
        /// </summary>
        Number = 1,
        /// <summary>
        /// Total article power
        /// </summary>
        Power = 2,
        /// <summary>
        /// Total article luminous flux
        /// </summary>
        Flux = 3,
        /// <summary>
        /// Colour temperature
        /// </summary>
        Cct = 4,
        /// <summary>
        /// Total luminous efficacy
        /// </summary>
        LuminousEfficacy = 5,
        /// <summary>
        /// Has no summary; only the name defines it.
        /// </summary>
        SortNumber = 6,

        Efficiency = LuminousEfficacy,
        SortNo = SortNumber,
    }
}
