/*
 * Lamp types accepted by the JIEG maintenance factor calculators, including the lamp-changing
 * interval lookup; UndefinedLampType has value 0, so an unset field of this type holds it.
 */
namespace Dial.PhotometrySuite.Analytics.JIEG.Maintenance
{
    /// <summary>
    /// Lamp type of JIS C 8105-1:2017 Annex JA (normative)
    /// </summary>
    public enum JiegMfLampType
    {
        UndefinedLampType,
        LEDL70_40,
        LEDL70_60,
        HighPressureSodiumLampNH,
        MercuryFluorescentLampHF,
        MetalHalideLampML,
        MetalHalideLampM,
        CompactSelfBallastedFluorescentLampEFA,
        CompactFluorescentLampFHT,
        FluorescentLampFLR,
        FluorescentLampFHF,
        KryptonIncandescentLampLDS,
        TungstenHalogenLampJD,
        IncandescentLampLW
    }
}
