namespace Dial.PlugIns.Models.Enums
{
    /// <summary>
    /// The default value 0 is Emergency, not NoEmergency.
    /// </summary>
    public enum EmergencyLightingProperty
    {
        Emergency = 0,
        NoEmergency = 1,
        Combined = 2
    }
}
