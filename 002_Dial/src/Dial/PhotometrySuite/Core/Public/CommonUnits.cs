namespace Dial.PhotometrySuite.Core.Public;

/// <summary>
/// None is value 0 and so the default of an unset field.
/// </summary>
public enum CommonUnits
{
    None,
    Feet,
    Meter,
    Lux,
    Footcandle
}
