/*
 * Enumerates regulatory value kinds; None is -1, leaving Measured 0, Nominal 1 and Rated 2.
 */
namespace Dial.IESTM33.Model.Enums;

public enum RegulatoryValue
{
	None = -1,
	Measured,
	Nominal,
	Rated
}
