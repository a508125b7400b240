using Dial.IESTM33.Model.Enums;

namespace Dial.IESTM33.Model.IESTM.EmitterNS;

/// <summary>
/// Holds one regulatory flag per quantity. A flag set to RegulatoryValue.None is left out of the
/// XML, and any other value is written.
/// </summary>
public class Regulatory
{
    private RegulatoryValue _inputWattage;
    private RegulatoryValue _powerFactor;
    private RegulatoryValue _ballastFactor;
    private RegulatoryValue _colorTemperature;
    private RegulatoryValue _cIE_CRI;
    private RegulatoryValue _iES_TM30;
    private RegulatoryValue _duv;
    private RegulatoryValue _sPRatio;
    private RegulatoryValue _luminousIntensity;
    private RegulatoryValue _luminousFlux;
    private RegulatoryValue _radiantIntensity;
    private RegulatoryValue _radiantFlux;
    private RegulatoryValue _photonIntensity;
    private RegulatoryValue _photonFlux;
    private RegulatoryValue _spectralPower;
    private RegulatoryValue _spectralIntensity;
    private RegulatoryValue _illuminance;
    private RegulatoryValue _irradiance;
    private RegulatoryValue _photonFluxDensity;
    private RegulatoryValue _spectralIrradiance;

    /// <summary>
    /// Every flag starts as None, so a new instance writes no regulatory elements. A flag appears
    /// in the output only after it is set to another value.
    /// </summary>
    public Regulatory()
    {
        this.ColorTemperature = RegulatoryValue.None;
        PhotonIntensity = RegulatoryValue.None;
        RadiantIntensity = RegulatoryValue.None;
        IES_TM30 = RegulatoryValue.None;
        CIE_CRI = RegulatoryValue.None;
        Duv = RegulatoryValue.None;
        BallastFactor = RegulatoryValue.None;
        Illuminance = RegulatoryValue.None;
        SpectralPower = RegulatoryValue.None;
        InputWattage = RegulatoryValue.None;
        Irradiance = RegulatoryValue.None;
        LuminousFlux = RegulatoryValue.None;
        PowerFactor = RegulatoryValue.None;
        LuminousIntensity = RegulatoryValue.None;
        SPRatio = RegulatoryValue.None;
        RadiantFlux = RegulatoryValue.None;
        PhotonFlux = RegulatoryValue.None;
        SpectralIntensity = RegulatoryValue.None;
        PhotonFluxDensity = RegulatoryValue.None;
        SpectralIrradiance = RegulatoryValue.None;
    }

    /// <summary>
    /// Conditional serialization check for Input Wattage
    /// </summary>
    public bool ShouldSerializeInputWattage()
    {
        // XmlSerializer matches this method to InputWattage by name. Comparing with None, rather
        // than with a default value, decides whether the element is written.
        return InputWattage != RegulatoryValue.None;
    }

    /// <summary>
    /// True if the type YES, blank if set to None
    /// </summary>
    public RegulatoryValue InputWattage
    {
        get { return _inputWattage; }
        set { _inputWattage = value; }
    }

    /// <summary>
    /// Conditional serialization check for PowerFactor
    /// </summary>
    public bool ShouldSerializePowerFactor()
    {
        // PowerFactor is written for any value other than None.
        return PowerFactor != RegulatoryValue.None;
    }

    /// <summary>
    /// True if the type YES, blank if set to None
    /// </summary>
    public RegulatoryValue PowerFactor
    {
        get { return _powerFactor; }
        set { _powerFactor = value; }
    }

    /// <summary>
    /// Conditional serialization check for Ballast Factor
    /// </summary>
    public bool ShouldSerializeBallastFactor()
    {
        // BallastFactor is written for any value other than None.
        return BallastFactor != RegulatoryValue.None;
    }

    /// <summary>
    /// True if the type YES, blank if set to None
    /// </summary>
    public RegulatoryValue BallastFactor
    {
        get { return _ballastFactor; }
        set { _ballastFactor = value; }
    }

    /// <summary>
    /// Conditional serialization check for Correlated Color Temperature
    /// </summary>
    public bool ShouldSerializeColorTemperature()
    {
        // This reads the RegulatoryValue property ColorTemperature, not the ColorTemperature
        // class. It is written for any value other than None.
        return this.ColorTemperature != RegulatoryValue.None;
    }

    /// <summary>
    /// True if the type YES, blank if set to None
    /// </summary>
    public RegulatoryValue ColorTemperature
    {
        get { return _colorTemperature; }
        set { _colorTemperature = value; }
    }

    /// <summary>
    /// Conditional serialization check for CIE Color Rendering Index
    /// </summary>
    public bool ShouldSerializeCIE_CRI()
    {
        // CIE_CRI is written for any value other than None.
        return CIE_CRI != RegulatoryValue.None;
    }

    /// <summary>
    /// True if the type YES, blank if set to None
    /// </summary>
    public RegulatoryValue CIE_CRI
    {
        get { return _cIE_CRI; }
        set { _cIE_CRI = value; }
    }

    /// <summary>
    /// Conditional serialization check for IES-TM30 metrics
    /// </summary>
    public bool ShouldSerializeIES_TM30()
    {
        // IES_TM30 is written for any value other than None.
        return IES_TM30 != RegulatoryValue.None;
    }

    /// <summary>
    /// True if the type YES, blank if set to None
    /// </summary>
    public RegulatoryValue IES_TM30
    {
        get { return _iES_TM30; }
        set { _iES_TM30 = value; }
    }

    /// <summary>
    /// Conditional serialization check for Duv
    /// </summary>
    public bool ShouldSerializeDuv()
    {
        // Duv is written for any value other than None.
        return Duv != RegulatoryValue.None;
    }

    /// <summary>
    /// True if the type YES, blank if set to None
    /// </summary>
    public RegulatoryValue Duv
    {
        get { return _duv; }
        set { _duv = value; }
    }

    /// <summary>
    /// Conditional serialization check for S/P Ratio
    /// </summary>
    public bool ShouldSerializeSPRatio()
    {
        // SPRatio is written for any value other than None.
        return SPRatio != RegulatoryValue.None;
    }

    /// <summary>
    /// True if the type YES, blank if set to None
    /// </summary>
    public RegulatoryValue SPRatio
    {
        get { return _sPRatio; }
        set { _sPRatio = value; }
    }

    /// <summary>
    /// Conditional serialization check for Luminous Intensity
    /// </summary>
    public bool ShouldSerializeLuminousIntensity()
    {
        // LuminousIntensity is written for any value other than None.
        return LuminousIntensity != RegulatoryValue.None;
    }

    /// <summary>
    /// True if the type YES, blank if set to None
    /// </summary>
    public RegulatoryValue LuminousIntensity
    {
        get { return _luminousIntensity; }
        set { _luminousIntensity = value; }
    }

    /// <summary>
    /// Conditional serialization check for Luminous Flux
    /// </summary>
    public bool ShouldSerializeLuminousFlux()
    {
        // LuminousFlux is written for any value other than None.
        return LuminousFlux != RegulatoryValue.None;
    }

    /// <summary>
    /// True if the type YES, blank if set to None
    /// </summary>
    public RegulatoryValue LuminousFlux
    {
        get { return _luminousFlux; }
        set { _luminousFlux = value; }
    }

    /// <summary>
    /// Conditional serialization check for Radiant Intensity
    /// </summary>
    public bool ShouldSerializeRadiantIntensity()
    {
        // RadiantIntensity is written for any value other than None.
        return RadiantIntensity != RegulatoryValue.None;
    }

    /// <summary>
    /// True if the type YES, blank if set to None
    /// </summary>
    public RegulatoryValue RadiantIntensity
    {
        get { return _radiantIntensity; }
        set { _radiantIntensity = value; }
    }

    /// <summary>
    /// Conditional serialization check for Radiant Flux
    /// </summary>
    public bool ShouldSerializeRadiantFlux()
    {
        // RadiantFlux is written for any value other than None.
        return RadiantFlux != RegulatoryValue.None;
    }

    /// <summary>
    /// True if the type YES, blank if set to None
    /// </summary>
    public RegulatoryValue RadiantFlux
    {
        get { return _radiantFlux; }
        set { _radiantFlux = value; }
    }

    /// <summary>
    /// Conditional serialization check for Photon Intensity
    /// </summary>
    public bool ShouldSerializePhotonIntensity()
    {
        // PhotonIntensity is written for any value other than None.
        return PhotonIntensity != RegulatoryValue.None;
    }

    /// <summary>
    /// True if the type YES, blank if set to None
    /// </summary>
    public RegulatoryValue PhotonIntensity
    {
        get { return _photonIntensity; }
        set { _photonIntensity = value; }
    }

    /// <summary>
    /// Conditional serialization check for Photon Flux
    /// </summary>
    public bool ShouldSerializePhotonFlux()
    {
        // PhotonFlux is written for any value other than None.
        return PhotonFlux != RegulatoryValue.None;
    }

    /// <summary>
    /// True if the type YES, blank if set to None
    /// </summary>
    public RegulatoryValue PhotonFlux
    {
        get { return _photonFlux; }
        set { _photonFlux = value; }
    }

    /// <summary>
    /// Conditional serialization check for Spectral Power
    /// </summary>
    public bool ShouldSerializeSpectralPower()
    {
        // SpectralPower is written for any value other than None.
        return SpectralPower != RegulatoryValue.None;
    }

    /// <summary>
    /// True if the type YES, blank if set to None
    /// </summary>
    public RegulatoryValue SpectralPower
    {
        get { return _spectralPower; }
        set { _spectralPower = value; }
    }

    /// <summary>
    /// Conditional serialization check for Spectral Intensity
    /// </summary>
    public bool ShouldSerializeSpectralIntensity()
    {
        // SpectralIntensity is written for any value other than None.
        return SpectralIntensity != RegulatoryValue.None;
    }

    /// <summary>
    /// True if the type YES, blank if set to None
    /// </summary>
    public RegulatoryValue SpectralIntensity
    {
        get { return _spectralIntensity; }
        set { _spectralIntensity = value; }
    }

    /// <summary>
    /// Conditional serialization check for Illuminance
    /// </summary>
    public bool ShouldSerializeIlluminance()
    {
        // Illuminance is written for any value other than None.
        return Illuminance != RegulatoryValue.None;
    }

    /// <summary>
    /// True if the type YES, blank if set to None
    /// </summary>
    public RegulatoryValue Illuminance
    {
        get { return _illuminance; }
        set { _illuminance = value; }
    }

    /// <summary>
    /// Conditional serialization check for Irradiance
    /// </summary>
    public bool ShouldSerializeIrradiance()
    {
        // Irradiance is written for any value other than None.
        return Irradiance != RegulatoryValue.None;
    }

    /// <summary>
    /// True if the type YES, blank if set to None
    /// </summary>
    public RegulatoryValue Irradiance
    {
        get { return _irradiance; }
        set { _irradiance = value; }
    }

    /// <summary>
    /// Conditional serialization check for Photon Flux Density
    /// </summary>
    public bool ShouldSerializePhotonFluxDensity()
    {
        // PhotonFluxDensity is written for any value other than None.
        return PhotonFluxDensity != RegulatoryValue.None;
    }

    /// <summary>
    /// True if the type YES, blank if set to None
    /// </summary>
    public RegulatoryValue PhotonFluxDensity
    {
        get { return _photonFluxDensity; }
        set { _photonFluxDensity = value; }
    }

    /// <summary>
    /// Conditional serialization check for Spectral Irradiance
    /// </summary>
    public bool ShouldSerializeSpectralIrradiance()
    {
        // SpectralIrradiance is written for any value other than None.
        return SpectralIrradiance != RegulatoryValue.None;
    }

    /// <summary>
    /// True if the type YES, blank if set to None
    /// </summary>
    public RegulatoryValue SpectralIrradiance
    {
        get { return _spectralIrradiance; }
        set { _spectralIrradiance = value; }
    }
}
