/*
 * Selects whether an illuminance calculation uses new or maintained values.
 */
namespace Dial.PhotometrySuite.Analytics.CIE.Utilization
{
	internal enum IlluminanceCalculationType
	{
		New,
		Maintenance
	}
}
