/*
 * Describes a cone as an axis direction on the sphere plus a beam angle used as a half-width. The
 * G-angle range runs from the axis theta minus the beam angle to theta plus it, clamped to
 * Std.G0Degree and Std.G180Degree. An angle counts as inside the cone when it is no larger than
 * the beam angle.
 */
using System.Diagnostics;
using Dial.PhotometrySuite.Core.Public;

namespace Dial.PhotometrySuite.Core.MathFunctions
{
    [DebuggerDisplay("BeamAngle = {BeamAngleInDegree.ToString()}")]
    public struct Cone3D
    {
        public Cone3D(SpherePoint3D direction, double beamAngleInDegree)
        {
            BeamAngleInDegree = beamAngleInDegree;
            Direction = direction;
        }

        public double BeamAngleInDegree { get; set; }

        public SpherePoint3D Direction { get; set; }

        public double StartGAngleInDegree
        {
            get
            {
                // For example, theta 50 with a beam angle of 20 spans 30 to 70 when both ends lie
                // within the bounds.
                var val = Direction.ThetaInDegree - BeamAngleInDegree;
                if (val < Std.G0Degree) val = Std.G0Degree;
                return val;
            }
        }

        public double TargetGAngleInDegree
        {
            get
            {
                var val = Direction.ThetaInDegree + BeamAngleInDegree;
                if (val > Std.G180Degree) val = Std.G180Degree;
                return val;
            }
        }

        public Vector3D DirectionAsVector3D => Direction.ToVector3D();

        public bool IsInsideCone(double angleInDegree)
        {
            // Inclusive, so an angle exactly equal to the beam angle counts as inside.
            return angleInDegree <= BeamAngleInDegree;
        }
    }
}
