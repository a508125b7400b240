/*
 * Lamp categories for the CIE lamp lumen, survival and survival-time lookups; UndefinedLampType
 * has value 0, so an unset field holds it.
 */
namespace Dial.PhotometrySuite.Analytics.CIE.Maintenance
{
	public enum CieMfLampType
	{
		UndefinedLampType,
		ManufacturerDefinedLampType,
		Incandescent,
		Halogen,
		FluorescentTriPhosphorElectronicBallast,
		FluorescentTriPhosphorLowLossBallast,
		FluorescentHaloPhosphate,
		CompactFluorescent,
		Mercury,
		MetalHalide,			
		CeramicMetalHalide,
		HighPressureSodium,		
		LightEmittingDiode,
		LowPressureSodium		
	}
}
