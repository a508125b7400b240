namespace Dial.PhotometrySuite.Analytics.JIEG.Maintenance
{
    /// <summary>
    /// Luminaire type of JIS C 8105-1:2017 Annex JA (normative)
    /// </summary>
    public enum JiegMfLuminaireType
    {
        /// <summary>
        /// Luminaire construction classes, from bare lamp to fully closed.
        /// </summary>
        BaredLamp,
        BottomOpened,
        SimplePlainPrimitive,
        Complete
    }

}
