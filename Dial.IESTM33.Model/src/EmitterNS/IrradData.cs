using Dial.IESTM33.Model.IESTM.EmitterNS.IrradPlaneDataNS;

namespace Dial.IESTM33.Model.IESTM.EmitterNS;

/// <summary>
/// Holds the irradiance measurements. It has a wavelength range, a plane count and plane data.
/// </summary>
public class IrradData
{
    private decimal? _minWavelength;
    private decimal? _maxWavelength;
    private int? _numberPlanes;
    private IrradPlaneData _irradPlaneData;

    public IrradData()
    {
        // Created here because ShouldSerializeIrradPlaneData dereferences it. Assigning null makes that
        // check throw.
        _irradPlaneData = new IrradPlaneData();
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
    /// The minimum wavelength for which irradiance was measured, in units of nanometers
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
        // A null MaxWavelength is left out. Nothing here checks that it is at least MinWavelength.
        return MaxWavelength.HasValue;
    }

    /// <summary>
    /// The maximum wavelength for which irradiance was measured, in units of nanometers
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
    public bool ShouldSerializeIrradPlaneData()
    {
        // Returns true when the plane data has a normal, irradiance values or a measured count to
        // write.
        return IrradPlaneData.ShouldSerializePlaneNormal() || IrradPlaneData.ShouldSerializeIrrad() || IrradPlaneData.ShouldSerializeNumberMeasured();
    }

    /// <summary>
    /// Details of the irradiance measurements for each measurement plane
    /// </summary>
    public IrradPlaneData IrradPlaneData
    {
        get { return _irradPlaneData; }
        set { _irradPlaneData = value; }
    }

}
