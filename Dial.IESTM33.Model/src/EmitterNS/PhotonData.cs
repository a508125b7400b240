using Dial.IESTM33.Model.IESTM.EmitterNS.PhotonIntensityNS;

namespace Dial.IESTM33.Model.IESTM.EmitterNS;

/// <summary>
/// Holds the photon intensity data, a wavelength range and the total photon flux.
/// </summary>
public class PhotonData
{
    private decimal? _minWavelength;
    private decimal? _maxWavelength;
    private PhotonIntensity _photonIntensity;
    private decimal? _photonFlux;

    public PhotonData()
    {
        // Created here because ShouldSerializePhotonIntensity dereferences it. Assigning null
        // makes that check throw.
        _photonIntensity = new PhotonIntensity();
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
    /// The minimum wavelength for which photon intensity was measured, in units of nanometers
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
    /// The maximum wavelength for which photon intensity was measured, in units of nanometers
    /// </summary>
    public decimal? MaxWavelength
    {
        get { return _maxWavelength; }
        set { _maxWavelength = value; }
    }

    /// <summary>
    /// Conditional serialization check for Photon Intensity
    /// </summary>
    public bool ShouldSerializePhotonIntensity()
    {
        // The PhotonIntensity element is written if any of its horizontal count, vertical count,
        // data or measured count would be written. Otherwise it is left out.
        return PhotonIntensity.ShouldSerializeNumberHorz() || PhotonIntensity.ShouldSerializeNumberVert() || PhotonIntensity.ShouldSerializeIntData() || PhotonIntensity.ShouldSerializeNumberMeasured();
    }

    /// <summary>
    /// Details of the photon intensity measurements for each measurement plane
    /// </summary>
    public PhotonIntensity PhotonIntensity
    {
        get { return _photonIntensity; }
        set { _photonIntensity = value; }
    }

    /// <summary>
    /// Conditional serialization check for Photon Flux
    /// </summary>
    public bool ShouldSerializePhotonFlux()
    {
        // A null PhotonFlux is left out; zero is still written.
        return PhotonFlux.HasValue;
    }

    /// <summary>
    /// Lamp photon flux reported by manufacturer or expected from measurements applied in PhotonIntensity matrix
    /// </summary>
    public decimal? PhotonFlux
    {
        get { return _photonFlux; }
        set { _photonFlux = value; }
    }
}
