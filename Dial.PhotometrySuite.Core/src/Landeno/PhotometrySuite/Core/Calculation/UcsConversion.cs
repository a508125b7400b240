/*
 * Converts between CIECAM02 values and CAM02-UCS coordinates. ToUcs compresses lightness and
 * colourfulness and turns hue into a and b; ToCam undoes both.
 */
using System;
using Dial.PhotometrySuite.Core.Public;

namespace Dial.PhotometrySuite.Core.Calculation
{
    internal class UcsConversion
    {
        public CieCam ToCam(CieCamUcs camUcs)
        {
            var jH = camUcs.J;
            var ca = camUcs.A;
            var cb = camUcs.B;
            var cM = Math.Sqrt(ca * ca + cb * cb);
            // Inverts J' = 1.7J/(1 + 0.007J), so J = 100 gives J' = 100 and maps back to 100.
            var cJ = jH / (1.0 + 0.007 * (100 - jH));
            var cC = (Math.Exp(0.0228 * cM) - 1.0) / 0.0228;
            var cH = camUcs.GetHueInDegree();
            return new CieCam(cJ, cC, cH);
        }

        public CieCamUcs ToUcs(CieCam cam)
        {
            var jH = cam.J;
            var cM = cam.M;
            var ch = cam.H.ToRadian();
            // Logarithmic compression of colourfulness; M = 0 gives 0.
            var cM1 = 1.0 / 0.0228 * Math.Log(1 + 0.0228 * cM);
            var cjh = 1.7 * jH / (1.0 + 0.007 * jH);
            var ca = cM1 * Math.Cos(ch);
            var cb = cM1 * Math.Sin(ch);
            return new CieCamUcs(cjh, ca, cb);
        }
    }
}
