/*
 * Three outdoor pollution levels, Low to High, keying outdoor maintenance factor lookups.
 */
namespace Dial.PhotometrySuite.Analytics.CIE.Maintenance
{
	public enum CieMfPollutionCategory
	{
		Low,
		Medium,
		High,
	}
}
