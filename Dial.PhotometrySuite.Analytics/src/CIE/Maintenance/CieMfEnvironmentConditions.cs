/*
 * Four environment cleanliness grades, declared from VeryClean to Dirty, for maintenance factor
 * lookups.
 */
namespace Dial.PhotometrySuite.Analytics.CIE.Maintenance
{
	public enum CieMfEnvironmentConditions
	{
		VeryClean,
		Clean,
		Normal,
		Dirty
	}
}
