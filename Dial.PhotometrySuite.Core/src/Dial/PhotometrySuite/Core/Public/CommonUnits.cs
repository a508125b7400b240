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
    Footcandle,

    // Names the callers use for the systems of length units above.
    Metric = Meter,
    SI = Meter,
    Imperial = Feet,
    FEET = Feet,

    // ... and of illuminance units (the dimension labels read Si as "lx" and Us as "fc").
    Si = Lux,
    Us = Footcandle
}
