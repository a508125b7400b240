namespace Dial.IESTM33.Model.IESTM.EmitterNS.TiltAnglesNS;

/// <summary>
/// Holds one tilt angle and the multiplier that goes with it. Each is written only when set.
/// </summary>
public class Tilt
{
    private decimal? _angle;
    private decimal? _value;

    /// <summary>
    /// Conditional serialization check for angle
    /// </summary>
    public bool ShouldSerializeangle()
    {
        // The method name keeps the lower-case property name angle so that XmlSerializer pairs the
        // two.
        return angle.HasValue;
    }

    /// <summary>
    /// Height direction tilt
    /// </summary>
    public decimal? angle
    {
        get { return _angle; }
        set { _angle = value; }
    }

    /// <summary>
    /// Conditional serialization check for Value
    /// </summary>
    public bool ShouldSerializeValue()
    {
        // A null Value is left out; zero is still written.
        return Value.HasValue;
    }

    /// <summary>
    /// A multiplier applied to the input power to the emitter in IESTM33 to achieve the intensity applied 
    /// </summary>
    public decimal? Value
    {
        get { return _value; }
        set { _value = value; }
    }
}
