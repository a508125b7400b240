namespace Dial.PlugIns.Models.Enums
{
    /// <summary>
    /// The default value 0 is Emergency, not NoEmergency.
    /// </summary>
    public enum EmergencyLightingProperty
    {
        Emergency = 0,
        NoEmergency = 1,
        Combined = 2,

        /// <summary>
        /// An article with no light-emitting objects to tell by.
        /// </summary>
        Undetermined = 3,

        // Names the detector and the query use for the values above.
        EmergencyLightingOnly = Emergency,
        NoEmergencyLighting = NoEmergency,
        NotEmergency = NoEmergency,
        EmergencyLightingCombined = Combined,
        Mixed = Combined
    }
}
