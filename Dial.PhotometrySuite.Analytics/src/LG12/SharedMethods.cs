using Dial.PhotometrySuite.Core.MathFunctions;
using Dial.PhotometrySuite.Core.Public;
using System;

namespace Dial.PhotometrySuite.Analytics.LG12
{

    /// <summary>
    /// Contains some methods shared between @see EscapeRouteDistancesDinEn1838_2019 and @see EscapeRouteDistancesDinEn1838_2025
    /// </summary>
    public static class SharedMethods
    {
        /// <summary>
        /// Creates a grid (horizontal) containing the illuminance values. 
        /// </summary>
        /// <param name="grid"> Grid for calculation</param>
        /// <param name="leoCoordSys">Coordinate system from the point form </param>
        /// <param name="lightDistribution">Calculator containing the intensity values </param>
        /// <param name="intensityFactor">Accounting for the luminous flux of the luminaire </param>
        internal static void CreateIlluminanceGrid(ICalculationGrid grid, CoordSys3D leoCoordSys,
            ILightDistributionCalculator lightDistribution, double intensityFactor)
        {
            // Point illuminance: intensity times cos(gamma) over distance squared, e.g. 100 cd
            // straight down from 2 gives 100 / 4 = 25.
            for (var k = 0; k < grid.Points.Length; k++)
            {
                // Points from the grid point up to the luminaire; grid points are taken as lying
                // at z = 0.
                var item = leoCoordSys.Origin - grid.Points[k];
                var distanceToLuminaire = item.GetLength();
                var direction = Vector3D.Normalize(item);
                // Zero when a grid point shares the luminaire's height, and negative above it.
                var cosGamma = direction * Vector3D.ZAxis / direction.GetLength();

                var intensity = CalculateIntensityValue(direction, lightDistribution, leoCoordSys) *
                                intensityFactor * cosGamma /
                                (distanceToLuminaire * distanceToLuminaire);

                grid.Values[k] = intensity;
            }
        }

        /// <summary>
        /// Calculates the intensity value in a given direction
        /// </summary>
        /// <param name="normalizedDirection"> The 3D vector defining the direction </param>
        /// <param name="calc">  A @see ILightDistributionCalculator containing the intensity values </param>
        /// <param name="leoCoordSys"> The coordinate system of the luminaire </param>
        /// <param name="considerRotation"> True, if the vector must be transformed in the local coordinate systemof the luminaire </param>
        /// <returns></returns>
        internal static double CalculateIntensityValue(Vector3D normalizedDirection,
            ILightDistributionCalculator calc, CoordSys3D leoCoordSys, bool considerRotation = true)
        {
            var v = normalizedDirection;

            //This could be done inside of TransformIntoMyCoordSys, but it stays here in order that other users of this function like e.g. rPlus Generator doesn't rely on normalized vector intput
            if (considerRotation) { v = leoCoordSys.TransformIntoMyCoordSys(normalizedDirection); }

            double phi;

            if (v.Y < 0)
            {
                phi = Math.Atan2(v.Y, v.X);
                // Keeps phi in [0, 2pi), since Atan2 returns negative angles for negative Y.
                while (phi < 0) { phi += 2 * Math.PI; }
            }
            else { phi = Math.Atan2(v.Y, v.X); }

            // Clamp within [-1, 1] before acos, so numerical errors are treated as 0 or pi
            // Direction of Z-Axis is inverted
            if (v.Z < -1 || v.Z > 1) { ClampZ(ref v); }
            // Gamma is measured from straight down, hence the sign change: local -Z gives 0
            // degrees.
            var theta = Math.Acos(-v.Z);

            return
                calc.GetIntensity(InterpolationType.Unified,
                    phi.ToDegree(),
                    theta.ToDegree());
        }

        /// <summary>
        /// Ensures that Z stays between -1 and 1 to prevent math errors
        /// </summary>
        /// <param name="v"> Vector to clamp </param>
        internal static void ClampZ(ref Vector3D v)
        {
            if (v.Z > 1) { v.Z = 1; }
            if (v.Z < -1) { v.Z = -1; }
        }
    }
}
