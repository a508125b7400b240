/*
 * Enumerates gonioradiometer types; None is -1, so CIE_A is 0 and CUSTOM is 6.
 */
namespace Dial.IESTM33.Model.Enums;
public enum GonioradiometerType
{
	None = -1,
	CIE_A,
	CIE_B,
	CIE_C,
	IES_A,
	IES_B,
	IES_C,
	CUSTOM
}
