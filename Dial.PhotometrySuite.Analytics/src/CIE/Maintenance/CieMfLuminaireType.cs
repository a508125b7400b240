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

		// CIE 97 indoor types A to G and CIE 154 outdoor optical compartments, as the tables name them.
		Type1 = BareBatten,
		Type2 = OpenTopHousing,
		Type3 = ClosedTopHousing,
		Type4 = EnclosedIP2X,
		Type5 = DustProofIP5X,
		Type6 = IndirectUplight,
		Type7 = AirHandlingForcedVentilated,
		Closed = EnclosedIP2X,
		OpenWithTransparentEnclosure = DustProofIP5X,
		OpenWithoutTransparentEnclosure = IP6X,
	}
}
