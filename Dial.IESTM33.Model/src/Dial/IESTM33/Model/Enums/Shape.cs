/*
 * Enumerates three alignments, Align_X, Align_Y and Align_Z, numbered 0 to 2.
 */
namespace Dial.IESTM33.Model.Enums
{
	public enum Shape
	{
		Align_X,
		Align_Y,
		Align_Z,
	}
}
