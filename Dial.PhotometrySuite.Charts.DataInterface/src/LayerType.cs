namespace Dial.PhotometrySuite.Charts.DataInterface;

public enum LayerType
{
    /// <summary>
    /// These values are the items listed in ISettings.Layerorder.
    /// </summary>
    CoordSys = 0,
    CoordSysLabels = 1,
    Data = 2,
    Frame = 3,
    Legend = 4,

    // Names the charts use for the layers above.
    CoordinateSystem = CoordSys,
    Angles = CoordSysLabels,
    Coordinates = CoordSysLabels,
    Curve = Data,
    CurvesAndIlluminances = Data
}
