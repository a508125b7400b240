namespace Dial.PhotometrySuite.Core.MathFunctions;

/// <summary>
/// Mutable 3D point with value equality. As a struct, Move on a copy leaves the original as it
/// is.
/// </summary>
public struct Point3D : IEquatable<Point3D>
{
    public Point3D(double x, double y, double z)
    {
        X = x;
        Y = y;
        Z = z;
    }

    public Point3D(Point3D p) : this(p.X, p.Y, p.Z)
    {
    }

    /// <summary>
    /// X and Y of p with the given Z.
    /// </summary>
    public Point3D(Point3D p, double z) : this(p.X, p.Y, z)
    {
    }

    public Point3D(Vector3D v) : this(v.X, v.Y, v.Z)
    {
    }

    public static Point3D Zero => new(0.0, 0.0, 0.0);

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

    /// <summary>
    /// Shifts this point by v, in place.
    /// </summary>
    public void Move(Vector3D v)
    {
        X += v.X;
        Y += v.Y;
        Z += v.Z;
    }

    /// <summary>
    /// The vector from b to a.
    /// </summary>
    public static Vector3D operator -(Point3D a, Point3D b) => new(a.X - b.X, a.Y - b.Y, a.Z - b.Z);

    public static Point3D operator +(Point3D p, Vector3D v) => new(p.X + v.X, p.Y + v.Y, p.Z + v.Z);

    /// <summary>
    /// Exact component comparison.
    /// </summary>
    public readonly bool Equals(Point3D other) => X.Equals(other.X) && Y.Equals(other.Y) && Z.Equals(other.Z);

    public override readonly bool Equals(object obj) => obj is Point3D other && Equals(other);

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
