/*
 * Three environment grades, Good to Bad, for JIEG maintenance factor lookups.
 */
namespace Dial.PhotometrySuite.Analytics.JIEG.Maintenance
{
    public enum JiegMfEnvironment
    {
        Good,
        Normal,
        Bad
    }
}
