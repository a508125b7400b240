namespace Dial.PhotometrySuite.Core.MathFunctions;

/// <summary>
/// Point on a sphere of radius r given by two angles in degrees: phi (C) around Z from the X axis
/// and theta (G) from the +Z axis. Equal angles and radius mean equal points.
/// </summary>
public readonly struct SpherePoint3D : IEquatable<SpherePoint3D>
{
    private readonly double _radius;

    public SpherePoint3D(double phiInDegree, double thetaInDegree, double radius)
    {
        PhiInDegree = phiInDegree;
        ThetaInDegree = thetaInDegree;
        _radius = radius;
    }

    public double PhiInDegree { get; }

    public double ThetaInDegree { get; }

    /// <summary>
    /// (r sinθ cosφ, r sinθ sinφ, r cosθ).
    /// </summary>
    public Vector3D ToVector3D()
    {
        var phi = PhiInDegree.ToRadian();
        var theta = ThetaInDegree.ToRadian();
        return new Vector3D(_radius * Math.Sin(theta) * Math.Cos(phi),
                            _radius * Math.Sin(theta) * Math.Sin(phi),
                            _radius * Math.Cos(theta));
    }

    public bool Equals(SpherePoint3D other) =>
        PhiInDegree.Equals(other.PhiInDegree) && ThetaInDegree.Equals(other.ThetaInDegree) && _radius.Equals(other._radius);

    public override bool Equals(object obj) => obj is SpherePoint3D other && Equals(other);

    public override int GetHashCode()
    {
        unchecked
        {
            var hash = PhiInDegree.GetHashCode();
            hash = (hash * 397) ^ ThetaInDegree.GetHashCode();
            return (hash * 397) ^ _radius.GetHashCode();
        }
    }
}
