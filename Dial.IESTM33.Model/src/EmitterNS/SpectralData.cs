using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Dial.IESTM33.Model.IESTM.EmitterNS.SpectralDataNS;

namespace Dial.IESTM33.Model.IESTM.EmitterNS;

/// <summary>
/// Holds a list of emitter spectra and the angular spectral data.
/// </summary>
public class SpectralData
{
    private List<EmitterSpectral> _emitterSpectral;
    private AngularSpectral _angularSpectral;

    public SpectralData()
    {
        // Both members are created here because the ShouldSerialize checks dereference them.
        _angularSpectral = new AngularSpectral();
        _emitterSpectral = new List<EmitterSpectral>();
    }

    /// <summary>
    /// Conditional serialization check for Emitter Spectrals
    /// </summary>
    public bool ShouldSerializeEmitterSpectral()
    {
        // An empty list writes nothing. A null list makes Any throw an ArgumentNullException.
        return EmitterSpectral.Any();
    }

    /// <summary>
    /// Spectral power distribution data including wavelengths and associated value
    /// </summary>
    [XmlElement(typeof(EmitterSpectral), ElementName = "EmitterSpectral")]
    public List<EmitterSpectral> EmitterSpectral
    {
        // With XmlElement, each entry is written as its own EmitterSpectral element with no
        // wrapping list element.
        get { return _emitterSpectral; }
        set { _emitterSpectral = value; }
    }

    /// <summary>
    /// Conditional serialization check for Angular Spectral
    /// </summary>
    public bool ShouldSerializeAngularSpectral()
    {
        // AngularSpectral is written if any of its five counted or data members would be written.
        return AngularSpectral.ShouldSerializeNumberHorz() || AngularSpectral.ShouldSerializeNumberVert() || AngularSpectral.ShouldSerializeIntData() || AngularSpectral.ShouldSerializeNumberMeasured() || AngularSpectral.ShouldSerializeNumberWavelength();
    }

    /// <summary>
    /// Details of the spectral intensity measurements for each wavelength for each vertical angle measured for each plane
    /// </summary>
    public AngularSpectral AngularSpectral
    {
        get { return _angularSpectral; }
        set { _angularSpectral = value; }
    }
}
