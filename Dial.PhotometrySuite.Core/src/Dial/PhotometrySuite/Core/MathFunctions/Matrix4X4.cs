namespace Dial.PhotometrySuite.Core.MathFunctions;

/// <summary>
/// Affine 4×4 transform in homogeneous coordinates (bottom row 0 0 0 1); a new matrix is the
/// identity.
/// </summary>
public class Matrix4X4
{
    private readonly double[,] _m = new double[4, 4];

    public Matrix4X4()
    {
        for (var i = 0; i < 4; i++)
        {
            _m[i, i] = 1.0;
        }
    }

    /// <summary>
    /// Makes this matrix a rotation by angleInRad about the axis through point, counter-clockwise
    /// when looking against the axis direction (right-hand rule). Replaces the previous contents.
    /// </summary>
    public void RotateArbitrary(Vector3D point, Vector3D axis, double angleInRad)
    {
        var length = axis.GetLength();
        if (length == 0.0)
        {
            throw new ArgumentException("The rotation axis must not be the zero vector.", nameof(axis));
        }

        var u = Vector3D.Normalize(axis);
        var c = Math.Cos(angleInRad);
        var s = Math.Sin(angleInRad);
        var t = 1.0 - c;

        // Rodrigues' rotation matrix.
        _m[0, 0] = t * u.X * u.X + c;
        _m[0, 1] = t * u.X * u.Y - s * u.Z;
        _m[0, 2] = t * u.X * u.Z + s * u.Y;
        _m[1, 0] = t * u.X * u.Y + s * u.Z;
        _m[1, 1] = t * u.Y * u.Y + c;
        _m[1, 2] = t * u.Y * u.Z - s * u.X;
        _m[2, 0] = t * u.X * u.Z - s * u.Y;
        _m[2, 1] = t * u.Y * u.Z + s * u.X;
        _m[2, 2] = t * u.Z * u.Z + c;

        // p' = R (p - point) + point, so the translation column is point - R point.
        for (var row = 0; row < 3; row++)
        {
            _m[row, 3] = point[row] - (_m[row, 0] * point.X + _m[row, 1] * point.Y + _m[row, 2] * point.Z);
        }

        _m[3, 0] = 0.0;
        _m[3, 1] = 0.0;
        _m[3, 2] = 0.0;
        _m[3, 3] = 1.0;
    }

    /// <summary>
    /// Rotates every entry of points by angleInRad about the axis through centre, in place.
    /// </summary>
    public static void Rotate(Vector3D centre, Vector3D axis, double angleInRad, List<Vector3D> points)
    {
        var matrix = new Matrix4X4();
        matrix.RotateArbitrary(centre, axis, angleInRad);
        for (var i = 0; i < points.Count; i++)
        {
            points[i] = matrix * points[i];
        }
    }

    /// <summary>
    /// Applies the transform to v taken as a point (w = 1).
    /// </summary>
    public static Vector3D operator *(Matrix4X4 m, Vector3D v)
    {
        var a = m._m;
        return new Vector3D(a[0, 0] * v.X + a[0, 1] * v.Y + a[0, 2] * v.Z + a[0, 3],
                            a[1, 0] * v.X + a[1, 1] * v.Y + a[1, 2] * v.Z + a[1, 3],
                            a[2, 0] * v.X + a[2, 1] * v.Y + a[2, 2] * v.Z + a[2, 3]);
    }
}
