namespace Dial.PhotometrySuite.Core.MathFunctions;

/// <summary>
/// Local coordinate system: an origin and three axes. The axes are stored normalised, so callers
/// may pass them at any length; they are expected to be mutually perpendicular.
/// </summary>
public class CoordSys3D
{
    private readonly Vector3D _xAxis;
    private readonly Vector3D _yAxis;
    private readonly Vector3D _zAxis;

    public CoordSys3D(Vector3D origin, Vector3D xAxis, Vector3D yAxis, Vector3D zAxis)
    {
        Origin = origin;
        _xAxis = Vector3D.Normalize(xAxis);
        _yAxis = Vector3D.Normalize(yAxis);
        _zAxis = Vector3D.Normalize(zAxis);
    }

    /// <summary>
    /// Origin at zero with the global X, Y and Z axes.
    /// </summary>
    public static CoordSys3D Default =>
        new(Vector3D.Zero, new Vector3D(1.0, 0.0, 0.0), new Vector3D(0.0, 1.0, 0.0), Vector3D.ZAxis);

    public Vector3D Origin { get; }

    /// <summary>
    /// Components of the direction v along this system's unit axes (dot products). The origin is
    /// not subtracted, because callers pass directions; the length of v is kept.
    /// </summary>
    public Vector3D TransformIntoMyCoordSys(Vector3D v) => new(v * _xAxis, v * _yAxis, v * _zAxis);
}
