namespace Dial.PhotometrySuite.Analytics.JIEG.Maintenance
{
    /// <summary>
    /// Lifetime of L70 LED lamp of JIS C 8105-1:2017 Annex JA (normative)
    /// </summary>
    public enum JiegMfLifetime
    {
        /// <summary>
        /// L70 lifetime in hours, as given by the name of each member.
        /// </summary>
        H10000,
        H20000,
        H40000,
        H60000
    }
}
