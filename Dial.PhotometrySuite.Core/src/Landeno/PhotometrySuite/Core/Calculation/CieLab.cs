/*
 * Converts CIELAB values back to CIE XYZ relative to a settable reference white, using the CIE
 * constants κ = 903.3 and ε = 0.008856.
 */
using System;
using Dial.PhotometrySuite.Core.Public;

namespace Dial.PhotometrySuite.Core.Calculation
{
    public class CieLab
    {
        private const double K = 903.3;

        private const double E = 0.008856;

        public CieLab(CieXYZ white)
        {
            White = white;
        }

        public CieXYZ White { get; set; }

        public CieXYZ ToXyz(double l, double a, double b)
        {
            var fy = (l + 16) / 116.0;
            var fx = a / 500.0 + fy;
            var fz = fy - b / 200.0;
            var l1 = Math.Pow(fx, 3) > E ? Math.Pow(fx, 3) : (116 * fx - 16) / K;
            // Y comes from L alone: above κ·ε, about 8, the cube branch applies, and below it the
            // linear L/κ branch.
            var l2 = l > K*E ? Math.Pow((l + 16) / 116, 3) : l / K;
            var l3 = Math.Pow(fz, 3) > E ? Math.Pow(fz, 3) : (116 * fz - 16) / K;
            var xyz = new CieXYZ(l1 * White.X, l2 * White.Y, l3 * White.Z);
            return xyz.GetNormalized();
        }
    }
}
