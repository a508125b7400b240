using Dial.IESTM33.Model.IESTM.EmitterNS.RadiantIntensityNS;

namespace Dial.IESTM33.Model.IESTM.EmitterNS;

/// <summary>
/// Holds the radiant intensity data, a wavelength range and the total radiant flux.
/// </summary>
public class RadiantData
{
    private decimal? _minWavelength;
    private decimal? _maxWavelength;
    private RadiantIntensity _radiantIntensity;
    private decimal? _radiantFlux;

    public RadiantData()
    {
        // Created here because ShouldSerializeRadiantIntensity dereferences it. Assigning null
        // makes that check throw.
        _radiantIntensity = new RadiantIntensity();
    }

    /// <summary>
    /// Conditional serialization check for Minimum Wavelength
    /// </summary>
    public bool ShouldSerializeMinWavelength()
    {
        // A null MinWavelength is left out of the output.
        return MinWavelength.HasValue;
    }

    /// <summary>
    /// The minimum wavelength for which radiant intensity was measured, in units of nanometers
    /// </summary>
    public decimal? MinWavelength
    {
        get { return _minWavelength; }
        set { _minWavelength = value; }
    }

    /// <summary>
    /// Conditional serialization check for Maximum Wavelength
    /// </summary>
    public bool ShouldSerializeMaxWavelength()
    {
        // A null MaxWavelength is left out of the output.
        return MaxWavelength.HasValue;
    }

    /// <summary>
    /// The maximum wavelength for which radiant intensity was measured, in units of nanometers
    /// </summary>
    public decimal? MaxWavelength
    {
        get { return _maxWavelength; }
        set { _maxWavelength = value; }
    }

    /// <summary>
    /// Conditional serialization check for Radiant Intensity
    /// </summary>
    public bool ShouldSerializeRadiantIntensity()
    {
        // The RadiantIntensity element is written if any of its data, horizontal count, measured
        // count or vertical count would be written.
        return RadiantIntensity.ShouldSerializeIntData() || RadiantIntensity.ShouldSerializeNumberHorz() || RadiantIntensity.ShouldSerializeNumberMeasured() || RadiantIntensity.ShouldSerializeNumberVert();
    }

    /// <summary>
    /// Details of the radiant intensity measurements for each measurement plane
    /// </summary>
    public RadiantIntensity RadiantIntensity
    {
        get { return _radiantIntensity; }
        set { _radiantIntensity = value; }
    }

    /// <summary>
    /// Conditional serialization check for Radiant Flux
    /// </summary>
    public bool ShouldSerializeRadiantFlux()
    {
        // A null RadiantFlux is left out; zero is still written.
        return RadiantFlux.HasValue;
    }

    /// <summary>
    /// Lamp radiant flux reported by manufacturer or expected from measurements applied in RadiantIntensity matrix
    /// </summary>
    public decimal? RadiantFlux
    {
        get { return _radiantFlux; }
        set { _radiantFlux = value; }
    }
}
