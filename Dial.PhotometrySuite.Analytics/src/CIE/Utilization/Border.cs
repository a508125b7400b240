namespace Dial.PhotometrySuite.Analytics.CIE.Utilization
{
	/// <summary>
	/// Which room directions are treated as having borders.
	/// </summary>
	public enum Border
	{
		XandY,  // X Direction and Y direction borders
		Xonly,  // X Direction borders only
		Yonly   // Y Direction borders only
	}
}
