using System;

namespace Dial.PhotometrySuite.Core.Calculation
{
    public class CieFormulas
    {
        /// <summary>
        ///     Returns the CIE x relative chromaticity coordinate on the daylight locus for the given correlated colour temperature.
        /// </summary>
        /// <param name="cct">Correlated colour temperature.</param>
        public static double GetCieXForCct(double cct)
        {
            // Cubic polynomial in 1/T with one set of coefficients up to 7000 K and another above.
            var c = cct*cct;
            var c2 = c*cct;
            return cct > 7000
                       ? -2006400000 / c2 + 1901800 / c + 247.48 / cct + 0.237040
                       : -4607000000 / c2 + 2967800 / c + 99.11 / cct + 0.244063;
        }

        /// <summary>
        ///     Returns the CIE y relative chromaticity coordinate on the daylight locus for the given x coordinate.
        /// </summary>
        public static double GetCieYForCct(double x)
        {
            // Gives y on the daylight locus from x, as used for the daylight spectrum.
            return -3 * (x * x) + 2.87 * x - 0.275;
        }

        /// <summary>
        ///     Method to calculate one of the two scale factors for the S0 daylight spectral power distribution.
        ///     Formulas are given by the CIE 15.2 recommendation.
        /// </summary>
        /// <param name="x">CIE x relative chromaticity coordinate</param>
        /// <param name="y">CIE y relative chromaticity coordinate</param>
        /// <returns>Scale factor m1 for S0</returns>
        public static double GetScaleM1(double x, double y)
        {
            // Both scale factors share the denominator; chromaticities that make it zero return
            // infinity or NaN.
            return (5.9114*y - 1.7703*x - 1.3515)/(0.0241 + 0.2562*x - 0.7341*y);
        }

        /// <summary>
        ///     Method to calculate one of the two scale factors for the S0 daylight spectral power distribution.
        ///     Formulas are given by the CIE 15.2 recommendation.
        /// </summary>
        /// <param name="x">CIE x relative chromaticity coordinate</param>
        /// <param name="y">CIE y relative chromaticity coordinate</param>
        /// <returns>Scale factor m2 for S0</returns>
        public static double GetScaleM2(double x, double y)
        {
            return (30.0717*y - 31.4424*x + 0.03)/(0.0241 + 0.2562*x - 0.7341*y);
        }

        /// <summary>
        /// Returns the CIE UCS u value.
        /// </summary>
        public static double GetUValue(double x, double y, double z)
        {
            // All of x, y and z at zero gives NaN because the denominator is zero.
            return 4.0*x/(x + 15.0*y + 3.0*z);
        }

        /// <summary>
        /// Returns the CIE UCS v value.
        /// </summary>
        public static double GetVValue(double x, double y, double z)
        {
            return 6.0*y/(x + 15.0*y + 3.0*z);
        }

        /// <summary>
        /// Signed distance from the Planckian locus in the 1960 diagram: the radius from a fixed
        /// centre minus a polynomial in the angle around it.
        /// </summary>
        public static double GetDuv1960(double u, double v)
        {
            var ua = u - 0.292;
            var va = v - 0.24;
            var r = Math.Sqrt(ua*ua + va*va);
            // Acos gives 0 to pi only, so points above and below the centre share an angle; r of
            // zero gives NaN.
            var alpha = Math.Acos(ua/r);
            var rp = -0.00616793*Math.Pow(alpha, 6) +
                     0.0893944*Math.Pow(alpha, 5) -
                     0.5179722*Math.Pow(alpha, 4) +
                     1.5317403*Math.Pow(alpha, 3) -
                     2.4243787*Math.Pow(alpha, 2) +
                     1.925865*alpha -
                     0.471106;
            return r - rp;
        }
    }
}
