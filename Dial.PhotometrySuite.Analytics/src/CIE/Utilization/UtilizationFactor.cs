using System;

using Dial.PhotometrySuite.Analytics.Public;
using Dial.PhotometrySuite.Core.MathFunctions;

namespace Dial.PhotometrySuite.Analytics.CIE.Utilization
{
    /// <summary>
    /// Utilization factor calculator (constructor: fluxes from FluxCode combination)
    /// </summary>
    internal class UtilizationFactor
    {
        //------------------------------------------------------------------------------
        private const int RiValuesCount = 11;

        /// <summary>
        /// Room index breakpoints in ascending order. Column j of GmTable belongs to RiTable[j].
        /// RiValuesCount is the last index (11), not the number of entries (12).
        /// </summary>
        private static readonly double[] RiTable = [0.6, 0.8, 1, 1.25, 1.5, 2, 2.5, 3, 4, 5, 10, 20];

        /// <summary>
        /// Four coefficient rows g1..g4, one column per room index breakpoint. The result is
        /// divided by Std.ReferenceFlux in CalculateDirectRatios, so it scales with flux.
        /// </summary>
        private static readonly int[,] GmTable = new int[,]
       {
            { 943, 752, 636, 510, 429, 338, 301, 282, 256, 245, 222, 186 },
            { -318, -33, 120, 238, 274, 263, 190, 118, -5, -95, -279, -311 },
            { 145, 82, 89, 131, 202, 343, 469, 562, 682, 745, 780, 651 },
            { -27, -16, -15, -16, -18, -14, -2, 16, 61, 108, 297, 499 }
       };
        //------------------------------------------------------------------------------
        private readonly FluxCode _fluxes;

        public UtilizationFactor(FluxCode fluxes)
        {
            _fluxes = fluxes;
        }

        public void CalculateUtilizationFactors(
            double suspensionRatio,
            double roomIndex,
            double rhoCeiling,
            double rhoWall,
            double rhoWorkplane,
            out double uFCeiling,
            out double uFWall,
            out double uFWorkplane)
        {
            //Calculate  formula factors
            double r = roomIndex;
            // rs is the room index scaled by the share below the suspension, e.g. suspension ratio
            // 0.25 and room index 2 give 1.5.
            double rs = (1 - suspensionRatio) * r;

            //For literature U's is unknown and everything still works! 2024-03-19
            double hs = suspensionRatio.IsZero() ? 999 : (1 - suspensionRatio) * r / suspensionRatio; // distance from luminaire to ceiling [m]

            // q0, q and Ms share one exponential form and differ only in the argument. A zero
            // argument makes each exponent minus infinity, so the factor drops to 0.026.
            double q0 = 0.026 + 0.503 * Math.Exp(-1.35 / r) + 0.47 * Math.Exp(-0.595 / r); //Reflection factor for direct light flux to ceiling
            double q = 0.026 + 0.503 * Math.Exp(-1.35 / rs) + 0.47 * Math.Exp(-0.595 / rs); //Reflection factor for indirectlight flux to wall
            // With a zero suspension ratio, hs is set to 999 above and Ms is fixed at 1 rather
            // than evaluated.
            double Ms = suspensionRatio.IsZero() ? 1 : 0.026 + 0.503 * Math.Exp(-1.35 / hs) + 0.47 * Math.Exp(-0.595 / hs); //Reflection factor from luminaires upperside

            // gm is computed before the matrix terms so that an unusable distribution can return
            // early.
            double gm = CalculateDirectRatios(r);

            // Too strange distribution
            if (gm < 0.0)
            {
                // A negative direct share gives all three outputs zero, and the system is not
                // solved.
                uFCeiling = 0.0;
                uFWall = 0.0;
                uFWorkplane = 0.0;
                return;
            }

            double au = 1 - rhoCeiling + (2 - 2 * rhoWall) / hs;    //Parameter Au=1-p0+(2-2*pw)/Hs
            double lib = (1 - rhoWall) * 2 / r;                     // Parameter libda = (1-PW)*2/R	^)
            double sig = 1 - rhoWorkplane;                          // Parameter sigma = 1-PF
            double b = -((rhoWall - rhoCeiling) * q - (rhoWall * q0)); // Parameter beta =-((pw-p0)*q-(pw*q0))
            double c = (q0 - 1) * rhoWall;                          // Parameter gamma = (q0-1)*pw
            double ad = (rhoWall - rhoCeiling) * Ms - rhoWall;      // Parameter delta = (pw-p0)*Ms-pw
            double delu = lib - c;                                  // Parameter deltaU = libda - gamma
            double sigm = 1 - (1 - q0) * rhoWorkplane;              // Parameter sigmM = 1-(1-q0)*pF

            // mf
            double fc4 = _fluxes.Fc4 * _fluxes.Fc;

            // Cramer's rule on a 3x3 system. detA is the shared denominator, and detB, detC and
            // detD each swap one column for the flux vector (Fc, fc4, gm).
            double detA = 0.0, detB, detC, detD;
            detA = au * (delu - c * sigm) - lib * (ad + b * sigm) + sig * (ad * c + b * delu);
            detB = _fluxes.Fc * (delu - c * sigm) - lib * (fc4 - gm * sigm) + sig * (fc4 * c - gm * delu);
            detC = au * (fc4 - gm * sigm) - _fluxes.Fc * (ad + b * sigm) + sig * (ad * gm + b * fc4);
            detD = au * (delu * gm - c * fc4) - lib * (ad * gm + b * fc4) + _fluxes.Fc * (ad * c + b * delu);

            // Each factor is floored at 0.000001, so a zero or negative quotient becomes that
            // minimum.
            uFCeiling = Math.Max(detB / detA, 0.000001);
            uFWall = Math.Max(detC / detA, 0.000001);
            uFWorkplane = Math.Max(detD / detA, 0.000001);
        }

        //------------------------------------------------------------------------------

        /// <summary>
        /// Calculate direct utilizaton faktor
        /// </summary>
        /// <param name="kr"></param>
        /// <returns></returns>
        private double CalculateDirectRatios(double kr)
        {
            double g1, g2, g3, g4, gm;
            int i;

            // At or below the first breakpoint, the first column is used as is. The linear
            // reduction at the end of the method handles rooms smaller than that.
            if (kr <= RiTable[0]) //Für RD <= minKR kein Interpolieren nötig, da horizontale Asymptote
            {
                g1 = GmTable[0, 0];
                g2 = GmTable[1, 0];
                g3 = GmTable[2, 0];
                g4 = GmTable[3, 0];
            }
            else if (kr >= RiTable[RiValuesCount])
            {
                g1 = GmTable[0, RiValuesCount];
                g2 = GmTable[1, RiValuesCount];
                g3 = GmTable[2, RiValuesCount];
                g4 = GmTable[3, RiValuesCount];
            }
            else //Gm(KR) interpolieren (aber nicht im Bereich KR <0.8)
            {
                // The loop stops because this branch guarantees kr < RiTable[RiValuesCount]. It
                // leaves RiTable[i] <= kr < RiTable[i + 1].
                for (i = 0; kr >= RiTable[i + 1]; ++i)
                {
                    //do nothing
                }

                // Example: kr 1.1 gives i = 2 (between 1 and 1.25) and k = 0.4, so g1 = 636 + 0.4
                // * (510 - 636) = 585.6.
                double k = (kr - RiTable[i]) / (RiTable[i + 1] - RiTable[i]);
                g1 = GmTable[0, i] + k * (GmTable[0, i + 1] - GmTable[0, i]);
                g2 = GmTable[1, i] + k * (GmTable[1, i + 1] - GmTable[1, i]);
                g3 = GmTable[2, i] + k * (GmTable[2, i + 1] - GmTable[2, i]);
                g4 = GmTable[3, i] + k * (GmTable[3, i + 1] - GmTable[3, i]);
            }

            //Gm = pfc4 * F * (F1 * G1 + F2 * G2 + F3 * G3 + F4) / REFLUX

            gm = _fluxes.Fc4 * _fluxes.Fc * (_fluxes.Fc1 * g1 + _fluxes.Fc2 * g2 + _fluxes.Fc3 * g3 + g4) / Std.ReferenceFlux;

            // Jos alle valon, extrapololoi D/H -tauluusta
            if (kr < RiTable[0])
            {
                // Below the first breakpoint, gm falls linearly toward zero, e.g. kr 0.3 halves
                // it.
                gm *= kr / RiTable[0];
            }

            return gm;
        }
    }
}
