namespace Dial.IESTM33.Model.IESTM.EmitterNS;

/// <summary>
/// Holds the colour temperature values. Each one is written as XML only when it has a value, so an
/// empty instance writes no child elements.
/// </summary>
public class ColorTemperature
{
    private int? _fixedCCT;
    private int? _minCCT;
    private int? _maxCCT;

    /// <summary>
    /// Conditional serialization check for Fixed CCT in Kelvin
    /// </summary>
    public bool ShouldSerializeFixedCCT()
    {
        // Returns false while FixedCCT is null.
        return FixedCCT.HasValue;
    }

    /// <summary>
    /// Fixed CCT in Kelvin
    /// </summary>
    public int? FixedCCT
    {
        get { return _fixedCCT; }
        set { _fixedCCT = value; }
    }

    /// <summary>
    /// Conditional serialization check for Minimum CCT
    /// </summary>
    public bool ShouldSerializeMinCCT()
    {
        // XmlSerializer finds this method by its name, ShouldSerialize plus the property name.
        // Returning false leaves MinCCT out of the output.
        return MinCCT.HasValue;
    }

    /// <summary>
    /// Minimum correlated color temperature, in Kelvin, that can be obtained from the light source
    /// </summary>
    public int? MinCCT
    {
        get { return _minCCT; }
        set { _minCCT = value; }
    }

    /// <summary>
    /// Conditional serialization check for Maximum CCT
    /// </summary>
    public bool ShouldSerializeMaxCCT()
    {
        // A null MaxCCT is left out of the output rather than written as an empty element.
        return MaxCCT.HasValue;
    }

    /// <summary>
    /// Maximum correlated color temperature, in Kelvin, that can be obtained from the light source
    /// </summary>
    public int? MaxCCT
    {
        get { return _maxCCT; }
        set { _maxCCT = value; }
    }
}
