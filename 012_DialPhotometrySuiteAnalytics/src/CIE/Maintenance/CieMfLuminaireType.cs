namespace Dial.PhotometrySuite.Analytics.CIE.Maintenance
{
	/// <summary>
	/// Luminaire construction classes for CIE luminaire maintenance factors.
	/// </summary>
	public enum CieMfLuminaireType
	{
		BareBatten,
		OpenTopHousing,
		ClosedTopHousing,
		EnclosedIP2X,
		DustProofIP5X,
		IndirectUplight,
		AirHandlingForcedVentilated,
		IP6X,
	}
}
