namespace Dial.PhotometrySuite.Core.MathFunctions;

/// <summary>
/// Mutable 3D vector with value equality. Being a struct, a copy (local, array element read into a
/// variable) can be changed without touching the original.
/// </summary>
public struct Vector3D : IEquatable<Vector3D>
{
    public Vector3D(double x, double y, double z)
    {
        X = x;
        Y = y;
        Z = z;
    }

    public Vector3D(Vector3D v) : this(v.X, v.Y, v.Z)
    {
    }

    public Vector3D(Point3D p) : this(p.X, p.Y, p.Z)
    {
    }

    /// <summary>
    /// Unit vector from spherical angles: phi around Z from the X axis, theta from the +Z axis, so
    /// theta 0 gives (0, 0, 1).
    /// </summary>
    public Vector3D(double phiInRad, double thetaInRad)
        : this(Math.Sin(thetaInRad) * Math.Cos(phiInRad),
               Math.Sin(thetaInRad) * Math.Sin(phiInRad),
               Math.Cos(thetaInRad))
    {
    }

    public static Vector3D Zero => new(0.0, 0.0, 0.0);

    public static Vector3D ZAxis => new(0.0, 0.0, 1.0);

    public double X { get; set; }

    public double Y { get; set; }

    public double Z { get; set; }

    /// <summary>
    /// 0 is X, 1 is Y, 2 is Z.
    /// </summary>
    public double this[int index]
    {
        readonly get => index switch
        {
            0 => X,
            1 => Y,
            2 => Z,
            _ => throw new ArgumentOutOfRangeException(nameof(index))
        };
        set
        {
            switch (index)
            {
                case 0: X = value; break;
                case 1: Y = value; break;
                case 2: Z = value; break;
                default: throw new ArgumentOutOfRangeException(nameof(index));
            }
        }
    }

    public readonly double GetLength() => Math.Sqrt(X * X + Y * Y + Z * Z);

    /// <summary>
    /// Multiplies every component by factor, in place.
    /// </summary>
    public void Scale(double factor)
    {
        X *= factor;
        Y *= factor;
        Z *= factor;
    }

    /// <summary>
    /// Returns v divided by its length; the zero vector is returned as it is.
    /// </summary>
    public static Vector3D Normalize(Vector3D v)
    {
        var length = v.GetLength();
        return length == 0.0 ? v : new Vector3D(v.X / length, v.Y / length, v.Z / length);
    }

    /// <summary>
    /// Dot product.
    /// </summary>
    public static double operator *(Vector3D a, Vector3D b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;

    public static Vector3D operator *(Vector3D v, double s) => new(v.X * s, v.Y * s, v.Z * s);

    public static Vector3D operator *(double s, Vector3D v) => new(v.X * s, v.Y * s, v.Z * s);

    /// <summary>
    /// Cross product a × b.
    /// </summary>
    public static Vector3D operator %(Vector3D a, Vector3D b) =>
        new(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);

    public static Vector3D operator +(Vector3D a, Vector3D b) => new(a.X + b.X, a.Y + b.Y, a.Z + b.Z);

    public static Vector3D operator -(Vector3D a, Vector3D b) => new(a.X - b.X, a.Y - b.Y, a.Z - b.Z);

    /// <summary>
    /// Exact component comparison.
    /// </summary>
    public readonly bool Equals(Vector3D other) => X.Equals(other.X) && Y.Equals(other.Y) && Z.Equals(other.Z);

    public override readonly bool Equals(object obj) => obj is Vector3D other && Equals(other);

    public override readonly int GetHashCode()
    {
        unchecked
        {
            var hash = X.GetHashCode();
            hash = (hash * 397) ^ Y.GetHashCode();
            return (hash * 397) ^ Z.GetHashCode();
        }
    }
}
