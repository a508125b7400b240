using Dial.IESTM33.Model.IESTM.EmitterNS.LuminousIntensityNS;

namespace Dial.IESTM33.Model.IESTM.EmitterNS;

/// <summary>
/// Holds the luminous intensity data, the luminous flux and the measured CCT.
/// </summary>
public class LuminousData
{
    private LuminousIntensity _luminousIntensity;
    private decimal? _luminousFlux;
    private int? _measuredCCT;

    public LuminousData()
    {
        // Created here so LuminousIntensity is never null after construction, unless the setter
        // assigns null.
        _luminousIntensity = new LuminousIntensity();
    }

    /// <summary>
    /// Details of the Luminous Intensity measurements for each measurement plane
    /// </summary>
    public LuminousIntensity LuminousIntensity
    {
        // This property has no ShouldSerialize check here, so its element is not left out by this
        // class.
        get { return _luminousIntensity; }
        set { _luminousIntensity = value; }
    }

    /// <summary>
    /// Conditional serialization check for Luminous Flux
    /// </summary>
    public bool ShouldSerializeLuminousFlux()
    {
        // A null LuminousFlux is left out; zero is still written.
        return LuminousFlux.HasValue;
    }

    /// <summary>
    /// Lamp luminous flux reported by manufacturer or expected from measurements applied in LuminousIntensity matrix
    /// </summary>
    public decimal? LuminousFlux
    {
        get { return _luminousFlux; }
        set { _luminousFlux = value; }
    }

    /// <summary>
    /// Conditional serialization check for Measured CCT
    /// </summary>
    public bool ShouldSerializeMeasuredCCT()
    {
        // A null MeasuredCCT is left out of the output.
        return MeasuredCCT.HasValue;
    }

    /// <summary>
    /// The measured Correlated Color Temperature (CCT), in K
    /// </summary>
    public int? MeasuredCCT
    {
        get { return _measuredCCT; }
        set { _measuredCCT = value; }
    }
}
