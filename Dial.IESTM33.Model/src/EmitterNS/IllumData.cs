using Dial.IESTM33.Model.IESTM.EmitterNS.IllumPlaneDataNS;

namespace Dial.IESTM33.Model.IESTM.EmitterNS;

/// <summary>
/// Holds the illuminance measurements.
/// </summary>
public class IllumData
{
    private int? _numberPlanes;
    private IllumPlaneData _illumPlaneData;

    public IllumData()
    {
        // Created here so the plane-data check can read its members without a null test.
        _illumPlaneData = new IllumPlaneData();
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
    public bool ShouldSerializeIllumPlaneData()
    {
        // Returns true when the plane data has a normal, illuminance values or a measured count to
        // write.
        return IllumPlaneData.ShouldSerializePlaneNormal() || IllumPlaneData.ShouldSerializeIllum() || IllumPlaneData.ShouldSerializeNumberMeasured();
    }

    /// <summary>
    /// Details of the Illuminance measurements for each measurement plane
    /// </summary>
    public IllumPlaneData IllumPlaneData
    {
        get { return _illumPlaneData; }
        set { _illumPlaneData = value; }
    }
}
