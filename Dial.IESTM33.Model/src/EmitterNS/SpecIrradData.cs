using Dial.IESTM33.Model.IESTM.EmitterNS.SpecIrradDataNS;

namespace Dial.IESTM33.Model.IESTM.EmitterNS;

/// <summary>
/// Holds the spectral irradiance measurements: a plane count and the plane data.
/// </summary>
public class SpecIrradData
{
    private int? _numberPlanes;
    private SpecIrradSpecIrradPlaneData _specIrradSpecIrradPlaneData;

    public SpecIrradData()
    {
        // Created here because ShouldSerializeSpecIrradSpecIrradPlaneData dereferences it. Assigning null makes that
        // check throw.
        _specIrradSpecIrradPlaneData = new SpecIrradSpecIrradPlaneData();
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
    public bool ShouldSerializeSpecIrradSpecIrradPlaneData()
    {
        // Returns true when the plane data has a normal, a wavelength count, a measured count or
        // spectral irradiance values to write.
        return SpecIrradSpecIrradPlaneData.ShouldSerializePlaneNormal() || SpecIrradSpecIrradPlaneData.ShouldSerializeNumberWavelength() || SpecIrradSpecIrradPlaneData.ShouldSerializeNumberMeasured() || SpecIrradSpecIrradPlaneData.ShouldSerializeSIrrad();
    }

    /// <summary>
    /// Details of the spectral irradiance measurements for each wavelength for each vertical angle measured for each plane
    /// </summary>
    public SpecIrradSpecIrradPlaneData SpecIrradSpecIrradPlaneData
    {
        get { return _specIrradSpecIrradPlaneData; }
        set { _specIrradSpecIrradPlaneData = value; }
    }
}
