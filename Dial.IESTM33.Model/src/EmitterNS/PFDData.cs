using Dial.IESTM33.Model.IESTM.EmitterNS.PDFDataNS;

namespace Dial.IESTM33.Model.IESTM.EmitterNS;

/// <summary>
/// Holds the photon flux density measurements. It has a wavelength range, a plane count and plane
/// data.
/// </summary>
public class PFDData
{
    private decimal? _minWavelength;
    private decimal? _maxWavelength;
    private int? _numberPlanes;
    private PfdIpfdPlaneData _pfdIpfdPlaneData;

    public PFDData()
    {
        // Created here because ShouldSerializePfdIpfdPlaneData dereferences it. Assigning null makes that
        // check throw during serialization.
        _pfdIpfdPlaneData = new PfdIpfdPlaneData();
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
    /// The minimum wavelength for which photon flux density was measured, in units of nanometers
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
        // A null MaxWavelength is left out. Its ordering against MinWavelength is not enforced.
        return MaxWavelength.HasValue;
    }

    /// <summary>
    /// The maximum wavelength for which photon flux density was measured, in units of nanometers
    /// </summary>
    public decimal? MaxWavelength
    {
        get { return _maxWavelength; }
        set { _maxWavelength = value; }
    }

    /// <summary>
    /// Conditional serialization check for Number of Planes
    /// </summary>
    public bool ShouldSerializeNumberPlanes()
    {
        // A null NumberPlanes is left out; zero is still written.
        return NumberPlanes.HasValue;
    }

    /// <summary>
    /// The number of vertical angles measured for each plane
    /// </summary>
    public int? NumberPlanes
    {
        get { return _numberPlanes; }
        set { _numberPlanes = value; }
    }

    /// <summary>
    /// Conditional serialization check for Plane Data
    /// </summary>
    public bool ShouldSerializePfdIpfdPlaneData()
    {
        // Returns true when the plane data has a normal, a measured count or PFD values to write.
        return PfdIpfdPlaneData.ShouldSerializePlaneNormal() || PfdIpfdPlaneData.ShouldSerializeNumberMeasured() || PfdIpfdPlaneData.ShouldSerializePFD();
    }

    /// <summary>
    /// Details of the photon flux density measurements for each plane
    /// </summary>
    public PfdIpfdPlaneData PfdIpfdPlaneData
    {
        get { return _pfdIpfdPlaneData; }
        set { _pfdIpfdPlaneData = value; }
    }

}
