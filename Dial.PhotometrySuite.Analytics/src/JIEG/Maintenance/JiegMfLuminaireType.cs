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
        Complete,

        // The JIEG-001 type letters the tables use.
        TypeJ = BaredLamp,
        TypeU1 = BottomOpened,
        TypeU2 = SimplePlainPrimitive,
        TypeF = Complete
    }

}
