/*
 * Computes a BZ classification string for a luminaire from its photometry. GetSHRIdx first picks a
 * block of ArrayTMZD by simulating a 4 by 4 grid of sources at growing spacings. It stops at the
 * first spacing where the min/max illuminance ratio on a 14 by 14 point grid falls to 0.7 or
 * below. TryGetBZClassInternal then weights the zonal fluxes from the LiTG calculator with the
 * nine rows of that block. It divides each result by NormalizedBelow and maps it to a class
 * through ArrayBZLIM. TryGetBZClass joins runs of equal classes into one text, and the static
 * tables are only read after the static constructor fills them.
 */
using Dial.PhotometrySuite.Analytics.Public;
using Dial.PhotometrySuite.Core.MathFunctions;
using Dial.PhotometrySuite.Core.Public;
using System;
using System.Globalization;
using System.Text;

namespace Dial.PhotometrySuite.Analytics.CIBSE
{
    /// <summary>
    /// Has no instance fields: every lookup reads the static tables and every working array is
    /// local to a call. The public entry reports null data, zero flux or a failed internal step
    /// through its bool return and the "-" default rather than through exceptions.
    /// </summary>
    internal class CibseMethod : ICibseMethod
    {
        /// <summary>
        /// 81 rows by 9 columns, read as nine blocks of nine rows. The SHR index from GetSHRIdx (1
        /// to 9) chooses the block starting at row (index - 1) * 9, and the zone number 0 to 8
        /// chooses the row within it. Column j weights the sum of zonal flux entries 2j and 2j + 1.
        /// Any value above 1 is treated as a marker, not a weight: rows 45, 54, 63, 64, 72 and 73
        /// hold 5 in every column and make that zone's result the fixed value 20000.
        /// </summary>
        private static readonly double[,] ArrayTMZD;
        /// <summary>
        /// Class limits, 9 by 9: the row is the zone number 0 to 8, and in every row the limits
        /// fall from column 0 to column 8 (row 0 runs from 0.577 down to 0.154). GetBZClassIdx
        /// checks a zone's ratio against column 8 first and moves leftward, so the number of limits
        /// the ratio reaches decides the class.
        /// </summary>
        private static readonly double[,] ArrayBZLIM;
        /// <summary>
        /// Degrees added to atan(xa / ya) to give a full-circle azimuth. The first index is the
        /// sign class of xa and the second that of ya, both from GetAngleIdx: 0 negative, 1 zero, 2
        /// positive. Cells not assigned in the static constructor stay 0, which covers xa and ya
        /// both positive and xa zero with ya zero or positive.
        /// </summary>
        private static readonly double[,] AngleTable;
        /// <summary>
        /// Eleven ascending spacing ratios, 0.5 to 3.0 in steps of 0.25. GetSHRIdx tries the first
        /// ten (up to 2.75) and multiplies each by the 5.0 distance to get the source spacing.
        /// TryGetBZClass prints entry i as the label of zone i when that zone starts a new class.
        /// </summary>
        private static readonly double[] TMShr;

        /// <summary>
        /// Runs once, before the class is first used; each table is filled in a local array and
        /// then stored in its readonly field.
        /// </summary>
        static CibseMethod()
        {
            // Cells not assigned below keep the default 0, so a zero weight drops that flux pair
            // from a zone's sum without any special case.
            double[,] numArray = new double[81, 9];
            numArray[0, 0] = 1;
            numArray[0, 1] = 0.831;
            numArray[0, 2] = 0.605;
            numArray[0, 3] = 0.505;
            numArray[0, 4] = 0.281;
            numArray[0, 5] = 0.076;
            numArray[1, 0] = 1;
            numArray[1, 1] = 0.873;
            numArray[1, 2] = 0.698;
            numArray[1, 3] = 0.617;
            numArray[1, 4] = 0.434;
            numArray[1, 5] = 0.252;
            numArray[1, 6] = 0.033;
            numArray[2, 0] = 1;
            numArray[2, 1] = 0.899;
            numArray[2, 2] = 0.756;
            numArray[2, 3] = 0.688;
            numArray[2, 4] = 0.534;
            numArray[2, 5] = 0.375;
            numArray[2, 6] = 0.135;
            numArray[2, 7] = 0.001;
            numArray[3, 0] = 1;
            numArray[3, 1] = 0.915;
            numArray[3, 2] = 0.795;
            numArray[3, 3] = 0.737;
            numArray[3, 4] = 0.605;
            numArray[3, 5] = 0.465;
            numArray[3, 6] = 0.245;
            numArray[3, 7] = 0.015;
            numArray[4, 0] = 1;
            numArray[4, 1] = 0.937;
            numArray[4, 2] = 0.845;
            numArray[4, 3] = 0.8;
            numArray[4, 4] = 0.697;
            numArray[4, 5] = 0.585;
            numArray[4, 6] = 0.402;
            numArray[4, 7] = 0.103;
            numArray[5, 0] = 1;
            numArray[5, 1] = 0.949;
            numArray[5, 2] = 0.875;
            numArray[5, 3] = 0.838;
            numArray[5, 4] = 0.754;
            numArray[5, 5] = 0.661;
            numArray[5, 6] = 0.506;
            numArray[5, 7] = 0.212;
            numArray[6, 0] = 1;
            numArray[6, 1] = 0.958;
            numArray[6, 2] = 0.896;
            numArray[6, 3] = 0.865;
            numArray[6, 4] = 0.793;
            numArray[6, 5] = 0.714;
            numArray[6, 6] = 0.58;
            numArray[6, 7] = 0.313;
            numArray[6, 8] = 0.006;
            numArray[7, 0] = 1;
            numArray[7, 1] = 0.968;
            numArray[7, 2] = 0.921;
            numArray[7, 3] = 0.898;
            numArray[7, 4] = 0.843;
            numArray[7, 5] = 0.782;
            numArray[7, 6] = 0.677;
            numArray[7, 7] = 0.459;
            numArray[7, 8] = 0.048;
            numArray[8, 0] = 1;
            numArray[8, 1] = 0.975;
            numArray[8, 2] = 0.937;
            numArray[8, 3] = 0.918;
            numArray[8, 4] = 0.874;
            numArray[8, 5] = 0.824;
            numArray[8, 6] = 0.738;
            numArray[8, 7] = 0.555;
            numArray[8, 8] = 0.102;
            numArray[9, 0] = 1;
            numArray[9, 1] = 1;
            numArray[9, 2] = 0.622;
            numArray[9, 3] = 0.43;
            numArray[9, 4] = 0.347;
            numArray[9, 5] = 0.046;
            numArray[10, 0] = 1;
            numArray[10, 1] = 1;
            numArray[10, 2] = 0.716;
            numArray[10, 3] = 0.56;
            numArray[10, 4] = 0.488;
            numArray[10, 5] = 0.226;
            numArray[10, 6] = 0.031;
            numArray[11, 0] = 1;
            numArray[11, 1] = 1;
            numArray[11, 2] = 0.772;
            numArray[11, 3] = 0.641;
            numArray[11, 4] = 0.578;
            numArray[11, 5] = 0.359;
            numArray[11, 6] = 0.142;
            numArray[12, 0] = 1;
            numArray[12, 1] = 1;
            numArray[12, 2] = 0.81;
            numArray[12, 3] = 0.698;
            numArray[12, 4] = 0.642;
            numArray[12, 5] = 0.45;
            numArray[12, 6] = 0.251;
            numArray[12, 7] = 0.013;
            numArray[13, 0] = 1;
            numArray[13, 1] = 1;
            numArray[13, 2] = 0.857;
            numArray[13, 3] = 0.77;
            numArray[13, 4] = 0.725;
            numArray[13, 5] = 0.574;
            numArray[13, 6] = 0.407;
            numArray[13, 7] = 0.102;
            numArray[14, 0] = 1;
            numArray[14, 1] = 1;
            numArray[14, 2] = 0.886;
            numArray[14, 3] = 0.814;
            numArray[14, 4] = 0.777;
            numArray[14, 5] = 0.653;
            numArray[14, 6] = 0.511;
            numArray[14, 7] = 0.211;
            numArray[15, 0] = 1;
            numArray[15, 1] = 1;
            numArray[15, 2] = 0.905;
            numArray[15, 3] = 0.845;
            numArray[15, 4] = 0.813;
            numArray[15, 5] = 0.707;
            numArray[15, 6] = 0.584;
            numArray[15, 7] = 0.313;
            numArray[15, 8] = 0.006;
            numArray[16, 0] = 1;
            numArray[16, 1] = 1;
            numArray[16, 2] = 0.929;
            numArray[16, 3] = 0.883;
            numArray[16, 4] = 0.858;
            numArray[16, 5] = 0.777;
            numArray[16, 6] = 0.68;
            numArray[16, 7] = 0.459;
            numArray[16, 8] = 0.047;
            numArray[17, 0] = 1;
            numArray[17, 1] = 1;
            numArray[17, 2] = 0.943;
            numArray[17, 3] = 0.905;
            numArray[17, 4] = 0.885;
            numArray[17, 5] = 0.824;
            numArray[17, 6] = 0.735;
            numArray[17, 7] = 0.551;
            numArray[17, 8] = 0.101;
            numArray[18, 0] = 1;
            numArray[18, 1] = 1;
            numArray[18, 2] = 0.881;
            numArray[18, 3] = 0.365;
            numArray[18, 4] = 0.244;
            numArray[18, 5] = 0.091;
            numArray[19, 0] = 1;
            numArray[19, 1] = 1;
            numArray[19, 2] = 0.912;
            numArray[19, 3] = 0.523;
            numArray[19, 4] = 0.417;
            numArray[19, 5] = 0.288;
            numArray[19, 6] = 0.018;
            numArray[20, 0] = 1;
            numArray[20, 1] = 1;
            numArray[20, 2] = 0.93;
            numArray[20, 3] = 0.617;
            numArray[20, 4] = 0.521;
            numArray[20, 5] = 0.408;
            numArray[20, 6] = 0.129;
            numArray[21, 0] = 1;
            numArray[21, 1] = 1;
            numArray[21, 2] = 0.941;
            numArray[21, 3] = 0.679;
            numArray[21, 4] = 0.593;
            numArray[21, 5] = 0.493;
            numArray[21, 6] = 0.244;
            numArray[21, 7] = 0.011;
            numArray[22, 0] = 1;
            numArray[22, 1] = 1;
            numArray[22, 2] = 0.956;
            numArray[22, 3] = 0.758;
            numArray[22, 4] = 0.688;
            numArray[22, 5] = 0.607;
            numArray[22, 6] = 0.401;
            numArray[22, 7] = 0.1;
            numArray[23, 0] = 1;
            numArray[23, 1] = 1;
            numArray[23, 2] = 0.965;
            numArray[23, 3] = 0.806;
            numArray[23, 4] = 0.747;
            numArray[23, 5] = 0.68;
            numArray[23, 6] = 0.506;
            numArray[23, 7] = 0.211;
            numArray[24, 0] = 1;
            numArray[24, 1] = 1;
            numArray[24, 2] = 0.971;
            numArray[24, 3] = 0.838;
            numArray[24, 4] = 0.787;
            numArray[24, 5] = 0.73;
            numArray[24, 6] = 0.58;
            numArray[24, 7] = 0.314;
            numArray[24, 8] = 0.005;
            numArray[25, 0] = 1;
            numArray[25, 1] = 1;
            numArray[25, 2] = 0.978;
            numArray[25, 3] = 0.878;
            numArray[25, 4] = 0.839;
            numArray[25, 5] = 0.795;
            numArray[25, 6] = 0.677;
            numArray[25, 7] = 0.459;
            numArray[25, 8] = 0.047;
            numArray[26, 0] = 1;
            numArray[26, 1] = 1;
            numArray[26, 2] = 0.982;
            numArray[26, 3] = 0.903;
            numArray[26, 4] = 0.87;
            numArray[26, 5] = 0.834;
            numArray[26, 6] = 0.738;
            numArray[26, 7] = 0.555;
            numArray[26, 8] = 0.101;
            numArray[27, 0] = 1;
            numArray[27, 1] = 1;
            numArray[27, 2] = 1;
            numArray[27, 3] = 0.551;
            numArray[27, 4] = 0.145;
            numArray[27, 5] = 0.021;
            numArray[28, 0] = 1;
            numArray[28, 1] = 1;
            numArray[28, 2] = 1;
            numArray[28, 3] = 0.665;
            numArray[28, 4] = 0.342;
            numArray[28, 5] = 0.257;
            numArray[28, 6] = 0.026;
            numArray[29, 0] = 1;
            numArray[29, 1] = 1;
            numArray[29, 2] = 1;
            numArray[29, 3] = 0.734;
            numArray[29, 4] = 0.467;
            numArray[29, 5] = 0.394;
            numArray[29, 6] = 0.133;
            numArray[30, 0] = 1;
            numArray[30, 1] = 1;
            numArray[30, 2] = 1;
            numArray[30, 3] = 0.778;
            numArray[30, 4] = 0.551;
            numArray[30, 5] = 0.483;
            numArray[30, 6] = 0.242;
            numArray[30, 7] = 0.02;
            numArray[31, 0] = 1;
            numArray[31, 1] = 1;
            numArray[31, 2] = 1;
            numArray[31, 3] = 0.833;
            numArray[31, 4] = 0.658;
            numArray[31, 5] = 0.596;
            numArray[31, 6] = 0.405;
            numArray[31, 7] = 0.105;
            numArray[32, 0] = 1;
            numArray[32, 1] = 1;
            numArray[32, 2] = 1;
            numArray[32, 3] = 0.867;
            numArray[32, 4] = 0.725;
            numArray[32, 5] = 0.671;
            numArray[32, 6] = 0.509;
            numArray[32, 7] = 0.216;
            numArray[33, 0] = 1;
            numArray[33, 1] = 1;
            numArray[33, 2] = 1;
            numArray[33, 3] = 0.889;
            numArray[33, 4] = 0.769;
            numArray[33, 5] = 0.722;
            numArray[33, 6] = 0.583;
            numArray[33, 7] = 0.318;
            numArray[33, 8] = 0.005;
            numArray[34, 0] = 1;
            numArray[34, 1] = 1;
            numArray[34, 2] = 1;
            numArray[34, 3] = 0.917;
            numArray[34, 4] = 0.826;
            numArray[34, 5] = 0.788;
            numArray[34, 6] = 0.68;
            numArray[34, 7] = 0.463;
            numArray[34, 8] = 0.047;
            numArray[35, 0] = 1;
            numArray[35, 1] = 1;
            numArray[35, 2] = 1;
            numArray[35, 3] = 0.933;
            numArray[35, 4] = 0.86;
            numArray[35, 5] = 0.829;
            numArray[35, 6] = 0.74;
            numArray[35, 7] = 0.558;
            numArray[35, 8] = 0.101;
            numArray[36, 0] = 1;
            numArray[36, 1] = 1;
            numArray[36, 2] = 1;
            numArray[36, 3] = 0.864;
            numArray[36, 4] = 0.115;
            numArray[37, 0] = 1;
            numArray[37, 1] = 1;
            numArray[37, 2] = 1;
            numArray[37, 3] = 0.896;
            numArray[37, 4] = 0.322;
            numArray[37, 5] = 0.173;
            numArray[37, 6] = 0.009;
            numArray[38, 0] = 1;
            numArray[38, 1] = 1;
            numArray[38, 2] = 1;
            numArray[38, 3] = 0.918;
            numArray[38, 4] = 0.459;
            numArray[38, 5] = 0.323;
            numArray[38, 6] = 0.163;
            numArray[39, 0] = 1;
            numArray[39, 1] = 1;
            numArray[39, 2] = 1;
            numArray[39, 3] = 0.932;
            numArray[39, 4] = 0.551;
            numArray[39, 5] = 0.426;
            numArray[39, 6] = 0.275;
            numArray[39, 7] = 0.007;
            numArray[40, 0] = 1;
            numArray[40, 1] = 1;
            numArray[40, 2] = 1;
            numArray[40, 3] = 0.949;
            numArray[40, 4] = 0.663;
            numArray[40, 5] = 0.557;
            numArray[40, 6] = 0.428;
            numArray[40, 7] = 0.096;
            numArray[41, 0] = 1;
            numArray[41, 1] = 1;
            numArray[41, 2] = 1;
            numArray[41, 3] = 0.959;
            numArray[41, 4] = 0.729;
            numArray[41, 5] = 0.638;
            numArray[41, 6] = 0.528;
            numArray[41, 7] = 0.213;
            numArray[42, 0] = 1;
            numArray[42, 1] = 1;
            numArray[42, 2] = 1;
            numArray[42, 3] = 0.966;
            numArray[42, 4] = 0.774;
            numArray[42, 5] = 0.695;
            numArray[42, 6] = 0.599;
            numArray[42, 7] = 0.315;
            numArray[42, 8] = 0.005;
            numArray[43, 0] = 1;
            numArray[43, 1] = 1;
            numArray[43, 2] = 1;
            numArray[43, 3] = 0.974;
            numArray[43, 4] = 0.83;
            numArray[43, 5] = 0.767;
            numArray[43, 6] = 0.692;
            numArray[43, 7] = 0.46;
            numArray[43, 8] = 0.047;
            numArray[44, 0] = 1;
            numArray[44, 1] = 1;
            numArray[44, 2] = 1;
            numArray[44, 3] = 0.98;
            numArray[44, 4] = 0.864;
            numArray[44, 5] = 0.813;
            numArray[44, 6] = 0.751;
            numArray[44, 7] = 0.556;
            numArray[44, 8] = 0.1;
            // Row 45 is zone 0 of the block for SHR index 6 ((6 - 1) * 9 + 0). Like the other
            // all-5 rows, every column exceeds 1, so the zone loop sets part to 20000 at each
            // column and never adds flux; that zone's fluxesZD entry becomes 20000.
            numArray[45, 0] = 5;
            numArray[45, 1] = 5;
            numArray[45, 2] = 5;
            numArray[45, 3] = 5;
            numArray[45, 4] = 5;
            numArray[45, 5] = 5;
            numArray[45, 6] = 5;
            numArray[45, 7] = 5;
            numArray[45, 8] = 5;
            numArray[46, 0] = 1;
            numArray[46, 1] = 1;
            numArray[46, 2] = 1;
            numArray[46, 3] = 1;
            numArray[46, 4] = 0.481;
            numArray[46, 5] = 0.102;
            numArray[47, 0] = 1;
            numArray[47, 1] = 1;
            numArray[47, 2] = 1;
            numArray[47, 3] = 1;
            numArray[47, 4] = 0.584;
            numArray[47, 5] = 0.26;
            numArray[47, 6] = 0.146;
            numArray[48, 0] = 1;
            numArray[48, 1] = 1;
            numArray[48, 2] = 1;
            numArray[48, 3] = 1;
            numArray[48, 4] = 0.656;
            numArray[48, 5] = 0.376;
            numArray[48, 6] = 0.278;
            numArray[48, 7] = 0.002;
            numArray[49, 0] = 1;
            numArray[49, 1] = 1;
            numArray[49, 2] = 1;
            numArray[49, 3] = 1;
            numArray[49, 4] = 0.745;
            numArray[49, 5] = 0.526;
            numArray[49, 6] = 0.442;
            numArray[49, 7] = 0.083;
            numArray[50, 0] = 1;
            numArray[50, 1] = 1;
            numArray[50, 2] = 1;
            numArray[50, 3] = 1;
            numArray[50, 4] = 0.796;
            numArray[50, 5] = 0.615;
            numArray[50, 6] = 0.537;
            numArray[50, 7] = 0.201;
            numArray[51, 0] = 1;
            numArray[51, 1] = 1;
            numArray[51, 2] = 1;
            numArray[51, 3] = 1;
            numArray[51, 4] = 0.829;
            numArray[51, 5] = 0.676;
            numArray[51, 6] = 0.605;
            numArray[51, 7] = 0.306;
            numArray[51, 8] = 0.007;
            numArray[52, 0] = 1;
            numArray[52, 1] = 1;
            numArray[52, 2] = 1;
            numArray[52, 3] = 1;
            numArray[52, 4] = 0.872;
            numArray[52, 5] = 0.755;
            numArray[52, 6] = 0.698;
            numArray[52, 7] = 0.454;
            numArray[52, 8] = 0.048;
            numArray[53, 0] = 1;
            numArray[53, 1] = 1;
            numArray[53, 2] = 1;
            numArray[53, 3] = 1;
            numArray[53, 4] = 0.897;
            numArray[53, 5] = 0.802;
            numArray[53, 6] = 0.753;
            numArray[53, 7] = 0.552;
            numArray[53, 8] = 0.102;
            numArray[54, 0] = 5;
            numArray[54, 1] = 5;
            numArray[54, 2] = 5;
            numArray[54, 3] = 5;
            numArray[54, 4] = 5;
            numArray[54, 5] = 5;
            numArray[54, 6] = 5;
            numArray[54, 7] = 5;
            numArray[54, 8] = 5;
            numArray[55, 0] = 1;
            numArray[55, 1] = 1;
            numArray[55, 2] = 1;
            numArray[55, 3] = 1;
            numArray[55, 4] = 0.741;
            numArray[55, 5] = 0.057;
            numArray[56, 0] = 1;
            numArray[56, 1] = 1;
            numArray[56, 2] = 1;
            numArray[56, 3] = 1;
            numArray[56, 4] = 0.787;
            numArray[56, 5] = 0.217;
            numArray[56, 6] = 0.089;
            numArray[57, 0] = 1;
            numArray[57, 1] = 1;
            numArray[57, 2] = 1;
            numArray[57, 3] = 1;
            numArray[57, 4] = 0.822;
            numArray[57, 5] = 0.342;
            numArray[57, 6] = 0.222;
            numArray[57, 7] = 0.004;
            numArray[58, 0] = 1;
            numArray[58, 1] = 1;
            numArray[58, 2] = 1;
            numArray[58, 3] = 1;
            numArray[58, 4] = 0.87;
            numArray[58, 5] = 0.513;
            numArray[58, 6] = 0.405;
            numArray[58, 7] = 0.102;
            numArray[59, 0] = 1;
            numArray[59, 1] = 1;
            numArray[59, 2] = 1;
            numArray[59, 3] = 1;
            numArray[59, 4] = 0.897;
            numArray[59, 5] = 0.612;
            numArray[59, 6] = 0.513;
            numArray[59, 7] = 0.216;
            numArray[60, 0] = 1;
            numArray[60, 1] = 1;
            numArray[60, 2] = 1;
            numArray[60, 3] = 1;
            numArray[60, 4] = 0.914;
            numArray[60, 5] = 0.672;
            numArray[60, 6] = 0.582;
            numArray[60, 7] = 0.321;
            numArray[60, 8] = 0.004;
            numArray[61, 0] = 1;
            numArray[61, 1] = 1;
            numArray[61, 2] = 1;
            numArray[61, 3] = 1;
            numArray[61, 4] = 0.935;
            numArray[61, 5] = 0.753;
            numArray[61, 6] = 0.679;
            numArray[61, 7] = 0.466;
            numArray[61, 8] = 0.047;
            numArray[62, 0] = 1;
            numArray[62, 1] = 1;
            numArray[62, 2] = 1;
            numArray[62, 3] = 1;
            numArray[62, 4] = 0.948;
            numArray[62, 5] = 0.801;
            numArray[62, 6] = 0.739;
            numArray[62, 7] = 0.561;
            numArray[62, 8] = 0.101;
            numArray[63, 0] = 5;
            numArray[63, 1] = 5;
            numArray[63, 2] = 5;
            numArray[63, 3] = 5;
            numArray[63, 4] = 5;
            numArray[63, 5] = 5;
            numArray[63, 6] = 5;
            numArray[63, 7] = 5;
            numArray[63, 8] = 5;
            numArray[64, 0] = 5;
            numArray[64, 1] = 5;
            numArray[64, 2] = 5;
            numArray[64, 3] = 5;
            numArray[64, 4] = 5;
            numArray[64, 5] = 5;
            numArray[64, 6] = 5;
            numArray[64, 7] = 5;
            numArray[64, 8] = 5;
            numArray[65, 0] = 1;
            numArray[65, 1] = 1;
            numArray[65, 2] = 1;
            numArray[65, 3] = 1;
            numArray[65, 4] = 0.954;
            numArray[65, 5] = 0.255;
            numArray[65, 6] = 0.045;
            numArray[66, 0] = 1;
            numArray[66, 1] = 1;
            numArray[66, 2] = 1;
            numArray[66, 3] = 1;
            numArray[66, 4] = 0.961;
            numArray[66, 5] = 0.372;
            numArray[66, 6] = 0.175;
            numArray[67, 0] = 1;
            numArray[67, 1] = 1;
            numArray[67, 2] = 1;
            numArray[67, 3] = 1;
            numArray[67, 4] = 0.971;
            numArray[67, 5] = 0.534;
            numArray[67, 6] = 0.361;
            numArray[67, 7] = 0.11;
            numArray[68, 0] = 1;
            numArray[68, 1] = 1;
            numArray[68, 2] = 1;
            numArray[68, 3] = 1;
            numArray[68, 4] = 0.978;
            numArray[68, 5] = 0.632;
            numArray[68, 6] = 0.479;
            numArray[68, 7] = 0.228;
            numArray[69, 0] = 1;
            numArray[69, 1] = 1;
            numArray[69, 2] = 1;
            numArray[69, 3] = 1;
            numArray[69, 4] = 0.981;
            numArray[69, 5] = 0.693;
            numArray[69, 6] = 0.558;
            numArray[69, 7] = 0.33;
            numArray[69, 8] = 0.004;
            numArray[70, 0] = 1;
            numArray[70, 1] = 1;
            numArray[70, 2] = 1;
            numArray[70, 3] = 1;
            numArray[70, 4] = 0.986;
            numArray[70, 5] = 0.767;
            numArray[70, 6] = 0.658;
            numArray[70, 7] = 0.477;
            numArray[70, 8] = 0.043;
            numArray[71, 0] = 1;
            numArray[71, 1] = 1;
            numArray[71, 2] = 1;
            numArray[71, 3] = 1;
            numArray[71, 4] = 0.989;
            numArray[71, 5] = 0.816;
            numArray[71, 6] = 0.725;
            numArray[71, 7] = 0.567;
            numArray[71, 8] = 0.101;
            numArray[72, 0] = 5;
            numArray[72, 1] = 5;
            numArray[72, 2] = 5;
            numArray[72, 3] = 5;
            numArray[72, 4] = 5;
            numArray[72, 5] = 5;
            numArray[72, 6] = 5;
            numArray[72, 7] = 5;
            numArray[72, 8] = 5;
            numArray[73, 0] = 5;
            numArray[73, 1] = 5;
            numArray[73, 2] = 5;
            numArray[73, 3] = 5;
            numArray[73, 4] = 5;
            numArray[73, 5] = 5;
            numArray[73, 6] = 5;
            numArray[73, 7] = 5;
            numArray[73, 8] = 5;
            numArray[74, 0] = 1;
            numArray[74, 1] = 1;
            numArray[74, 2] = 1;
            numArray[74, 3] = 1;
            numArray[74, 4] = 1;
            numArray[74, 5] = 0.421;
            numArray[74, 6] = 0.001;
            numArray[75, 0] = 1;
            numArray[75, 1] = 1;
            numArray[75, 2] = 1;
            numArray[75, 3] = 1;
            numArray[75, 4] = 1;
            numArray[75, 5] = 0.505;
            numArray[75, 6] = 0.127;
            numArray[76, 0] = 1;
            numArray[76, 1] = 1;
            numArray[76, 2] = 1;
            numArray[76, 3] = 1;
            numArray[76, 4] = 1;
            numArray[76, 5] = 0.63;
            numArray[76, 6] = 0.319;
            numArray[76, 7] = 0.11;
            numArray[77, 0] = 1;
            numArray[77, 1] = 1;
            numArray[77, 2] = 1;
            numArray[77, 3] = 1;
            numArray[77, 4] = 1;
            numArray[77, 5] = 0.711;
            numArray[77, 6] = 0.449;
            numArray[77, 7] = 0.229;
            numArray[78, 0] = 1;
            numArray[78, 1] = 1;
            numArray[78, 2] = 1;
            numArray[78, 3] = 1;
            numArray[78, 4] = 1;
            numArray[78, 5] = 0.762;
            numArray[78, 6] = 0.537;
            numArray[78, 7] = 0.328;
            numArray[78, 8] = 0.008;
            numArray[79, 0] = 1;
            numArray[79, 1] = 1;
            numArray[79, 2] = 1;
            numArray[79, 3] = 1;
            numArray[79, 4] = 1;
            numArray[79, 5] = 0.818;
            numArray[79, 6] = 0.643;
            numArray[79, 7] = 0.475;
            numArray[79, 8] = 0.047;
            numArray[80, 0] = 1;
            numArray[80, 1] = 1;
            numArray[80, 2] = 1;
            numArray[80, 3] = 1;
            numArray[80, 4] = 1;
            numArray[80, 5] = 0.855;
            numArray[80, 6] = 0.712;
            numArray[80, 7] = 0.567;
            numArray[80, 8] = 0.103;
            ArrayTMZD = numArray;

            // Rows are the zone numbers passed to GetBZClassIdx, and columns are the nine limits
            // it walks through; all 81 cells are set.
            double[,] numArray2 = new double[9, 9];
            numArray2[0, 0] = 0.577;
            numArray2[0, 1] = 0.517;
            numArray2[0, 2] = 0.462;
            numArray2[0, 3] = 0.422;
            numArray2[0, 4] = 0.367;
            numArray2[0, 5] = 0.297;
            numArray2[0, 6] = 0.253;
            numArray2[0, 7] = 0.204;
            numArray2[0, 8] = 0.154;
            numArray2[1, 0] = 0.666;
            numArray2[1, 1] = 0.611;
            numArray2[1, 2] = 0.558;
            numArray2[1, 3] = 0.507;
            numArray2[1, 4] = 0.435;
            numArray2[1, 5] = 0.358;
            numArray2[1, 6] = 0.31;
            numArray2[1, 7] = 0.26;
            numArray2[1, 8] = 0.208;
            numArray2[2, 0] = 0.724;
            numArray2[2, 1] = 0.674;
            numArray2[2, 2] = 0.624;
            numArray2[2, 3] = 0.576;
            numArray2[2, 4] = 0.504;
            numArray2[2, 5] = 0.424;
            numArray2[2, 6] = 0.374;
            numArray2[2, 7] = 0.324;
            numArray2[2, 8] = 0.274;
            numArray2[3, 0] = 0.764;
            numArray2[3, 1] = 0.719;
            numArray2[3, 2] = 0.673;
            numArray2[3, 3] = 0.626;
            numArray2[3, 4] = 0.554;
            numArray2[3, 5] = 0.473;
            numArray2[3, 6] = 0.422;
            numArray2[3, 7] = 0.371;
            numArray2[3, 8] = 0.322;
            numArray2[4, 0] = 0.818;
            numArray2[4, 1] = 0.78;
            numArray2[4, 2] = 0.739;
            numArray2[4, 3] = 0.697;
            numArray2[4, 4] = 0.626;
            numArray2[4, 5] = 0.545;
            numArray2[4, 6] = 0.494;
            numArray2[4, 7] = 0.446;
            numArray2[4, 8] = 0.4;
            numArray2[5, 0] = 0.852;
            numArray2[5, 1] = 0.812;
            numArray2[5, 2] = 0.784;
            numArray2[5, 3] = 0.746;
            numArray2[5, 4] = 0.677;
            numArray2[5, 5] = 0.599;
            numArray2[5, 6] = 0.55;
            numArray2[5, 7] = 0.504;
            numArray2[5, 8] = 0.461;
            numArray2[6, 0] = 0.875;
            numArray2[6, 1] = 0.847;
            numArray2[6, 2] = 0.816;
            numArray2[6, 3] = 0.781;
            numArray2[6, 4] = 0.716;
            numArray2[6, 5] = 0.641;
            numArray2[6, 6] = 0.593;
            numArray2[6, 7] = 0.55;
            numArray2[6, 8] = 0.509;
            numArray2[7, 0] = 0.905;
            numArray2[7, 1] = 0.883;
            numArray2[7, 2] = 0.858;
            numArray2[7, 3] = 0.828;
            numArray2[7, 4] = 0.769;
            numArray2[7, 5] = 0.699;
            numArray2[7, 6] = 0.656;
            numArray2[7, 7] = 0.617;
            numArray2[7, 8] = 0.581;
            numArray2[8, 0] = 0.924;
            numArray2[8, 1] = 0.905;
            numArray2[8, 2] = 0.884;
            numArray2[8, 3] = 0.858;
            numArray2[8, 4] = 0.804;
            numArray2[8, 5] = 0.74;
            numArray2[8, 6] = 0.7;
            numArray2[8, 7] = 0.665;
            numArray2[8, 8] = 0.633;
            ArrayBZLIM = numArray2;

            // Six of the nine cells are set. The three left at 0 are xa and ya both positive, xa
            // zero with ya positive, and both zero, where atan or the ya-zero fallback already
            // yields the azimuth.
            double[,] numArray3 = new double[3, 3];
            numArray3[0, 0] = 180;
            numArray3[0, 1] = 270;
            numArray3[0, 2] = 360;
            numArray3[1, 0] = 180;
            numArray3[2, 0] = 180;
            numArray3[2, 1] = 90;
            AngleTable = numArray3;

            TMShr = new double[] { 0.5, 0.75, 1.0, 1.25, 1.5, 1.75, 2.0, 2.25, 2.5, 2.75, 3.0 };
        }

        #region public methds
        /// <summary>
        /// Returns false with classification "-" for null data, a zero total flux or a failed
        /// internal step. Otherwise it writes the class of zone 0 and then, at each zone whose
        /// class differs from the previous one, that zone's TMShr label followed by the new class.
        /// Nine equal classes give a single term such as "BZ 4". When every class is 0xff, the text
        /// is "BZ 255".
        /// </summary>
        public bool TryGetBZClass(IPhotometryData data, out String classification)
        {
            classification = "-";

            if (data is null)
            {
                return false;
            }

            // IsZero is tested here, and TryGetBZClassInternal tests Sum <= 0.0 again, so a
            // negative sum passes this check but is rejected there before any table work.
            if (data.Calculations.IntegratedFluxes.Sum.IsZero())
            {
                return false;
            }

            if (!this.TryGetBZClassInternal(data, out Tuple<double[], int[]> fluxesClass))
            {
                return false;
            }

            // The first zone's class seeds the text. Comparing entry 0 with itself in the loop
            // never adds a term, so changes are effectively found from zone 1 on.
            int oldClassificationIdx = fluxesClass.Item2[0];

            StringBuilder sb = new();
            sb.Append($"BZ {oldClassificationIdx}");

            // Worked example: classes 3,3,4,4,4,5,5,5,5 start with "BZ 3", add "/1.00/BZ 4" at
            // zone 2 and "/1.75/BZ 5" at zone 5, giving "BZ 3/1.00/BZ 4/1.75/BZ 5". Each change is
            // recorded, so a class that returns to an earlier value is written again.
            for (int i = 0; i < 9; i++)
            {
                if (fluxesClass.Item2[i] != oldClassificationIdx)
                {
                    // InvariantCulture keeps the decimal separator a dot regardless of the thread
                    // culture, and F2 prints two decimals, so 1.0 appears as 1.00.
                    sb.Append(String.Format(CultureInfo.InvariantCulture, "/{0:F2}/", TMShr[i]));
                    oldClassificationIdx = fluxesClass.Item2[i];
                    sb.Append($"BZ {oldClassificationIdx}");
                }
            }

            classification = sb.ToString();

            return true;
        }
        #endregion
        #region Interal methds
        /// <summary>
        /// Produces two parallel nine-entry arrays: the weighted zonal result per zone (Item1) and
        /// its class (Item2). The steps must run in this order. GetSHRIdx chooses the ArrayTMZD
        /// block, the zonal fluxes are weighted with that block, and only then are the results
        /// divided by the below share and classified. On null data or a non-positive total flux it
        /// returns false with two empty arrays, so callers must check the return value before
        /// indexing Item2.
        /// </summary>
        private bool TryGetBZClassInternal(IPhotometryData data, out Tuple<double[], int[]> result)
        {
            // Empty arrays rather than null, so reading Length on a false result does not throw,
            // though indexing it would.
            result = new([], []);

            if (data is null)
            {
                return false;
            }

            if (data.Calculations.IntegratedFluxes.Sum <= 0.0)
            {
                return false;
            }

            // Runs the whole illuminance simulation of GetSHRIdx. Its result is always 1 to 9,
            // which keeps (SHRIdx - 1) * 9 + i within the 81 rows of ArrayTMZD.
            int SHRIdx = this.GetSHRIdx(data.Calculations);
            // The array is read in pairs 2j and 2j + 1 for j from 0 to 8, so it must hold at least
            // 18 values. Both members of a pair get the same weight, so only their sum matters
            // here.
            var fluxesUPDO = Module.CreateLiTGCalculator().GetZonalFluxes(data);


            //Zonen Intensitäten
            //Berechnung
            double[] fluxesZD = new double[9];

            // For each zone i, part sums weight times flux pair over the nine columns. Example for
            // SHR index 1, zone 0: weights 1, 0.831 and 0.605 with pair sums 100, 50 and 20, and
            // zero flux elsewhere, give 100 + 41.55 + 12.1 = 153.65.
            for (int i = 0; i < 9; i++)
            {
                // sich im Lampenlumen ausdrückenden Faktor einer Fläche der zonalen Beleuchtungsstärkeberechnung
                double part = 0;
                for (int j = 0; j < 9; ++j)
                {
                    // Example: SHR index 3 and zone 4 read row (3 - 1) * 9 + 4 = 22.
                    double val = ArrayTMZD[((SHRIdx - 1) * 9) + i, j];
                    // The marker overwrites part instead of adding to it. Because marker rows hold
                    // 5 in every column, part never receives flux for them, and the part < 19999.0
                    // test below passes it through as 20000.
                    if (val > 1)
                    {
                        part = 20000.0;
                    }
                    else
                    {
                        double oben = fluxesUPDO[2 * j];
                        double unten = fluxesUPDO[(2 * j) + 1];
                        part += (oben + unten) * val;
                    }
                }

                //Übergabe an Klasse
                if (part < 19999.0)
                {
                    // Dividing by Std.ReferenceFlux here and in unterPart below means the divisor
                    // cancels in the ratio handed to GetBZClassIdx, which is part /
                    // NormalizedBelow.
                    fluxesZD[i] = part / Std.ReferenceFlux;
                }
                else
                {
                    fluxesZD[i] = 20000.0;
                }
            }

            // When GetUpwardPercentage() is 0.99 or more, the zone results are still returned in
            // Item1, but no class lookup is done.
            bool noPositiveFlux = data.Calculations.IntegratedFluxes.GetUpwardPercentage() >= 0.99;

            // Divisor for every zone's ratio. Worked example: part 153.65 against NormalizedBelow
            // 500 gives about 0.307, whatever Std.ReferenceFlux is. GetBZClassIdx turns that into
            // class 6 for zone 0, because it reaches 0.154, 0.204, 0.253 and 0.297 but not 0.367.
            double unterPart = data.Calculations.IntegratedFluxes.NormalizedBelow / Std.ReferenceFlux;
            int[] classes = new int[9];

            for (int i = 0; i < 9; i++)
            {
                if (noPositiveFlux)
                {
                    // 0xff is 255, outside the 1 to 10 range of GetBZClassIdx; TryGetBZClass
                    // prints it as "BZ 255".
                    classes[i] = 0xff;
                }
                else
                {
                    // The zone number picks the ArrayBZLIM row. A marker zone (20000) divided by a
                    // positive below share gives a ratio that reaches every limit and yields class
                    // 1.
                    classes[i] = this.GetBZClassIdx(i, fluxesZD[i] / unterPart);
                }
            }

            result = new(fluxesZD, classes);
            return true;
        }

        /// <summary>
        /// Searches the ratios in TMShr from the smallest. For each ratio it sums the contribution
        /// of a 4 by 4 grid of sources at every point of a 14 by 14 grid and takes min/max. It
        /// stops at the first ratio whose uniformity is 0.7 or less and returns that ratio's
        /// position. Position 0, and a search where no ratio fails, both return 1, so the result is
        /// always 1 to 9. A null calculator throws ArgumentNullException.
        /// </summary>
        private int GetSHRIdx(ILightDistributionCalculator calculator)
        {
            if (calculator is null)
            {
                throw new ArgumentNullException(nameof(calculator));
            }

            int i = 0; int index = 0;

            // CDST (5.0) is used as the height in the angle and distance formulas, CDST2 is its
            // square, and CS is the number of grid points per side.
            const double CDST = 5.0;
            const double CDST2 = CDST * CDST;
            const int CS = 14;

            double[,] puns = new double[CS, CS];
            double[] sVal = new double[10];
            bool erg = false;

            // Runs at most ten times, for TMShr[0] to TMShr[9]; erg turns true at the first ratio
            // that fails the 0.7 test and ends the search.
            while (i < (TMShr.Length - 1) && erg == false)
            {
                // puns accumulates with +=, so it is cleared for each ratio; otherwise the
                // previous ratio's sums would carry over.
                for (int j = 0; j < CS; j++) { for (int k = 0; k < CS; k++) { puns[j, k] = 0.0; } }
                // rad is the source spacing, 5 * TMShr[i]; squaring and taking the root gives back
                // the same positive value, e.g. 6.25 for ratio 1.25. win splits one spacing into
                // 14 steps.
                double rad2 = CDST * TMShr[i] * CDST * TMShr[i];
                double rad = Math.Sqrt(rad2);
                double win = rad / CS;

                // Sources sit at x and y values of 0, rad, 2 rad and 3 rad, sixteen in all, and
                // each one adds to every grid point.
                for (int upm = 0; upm < 4; upm++)
                {
                    double y = upm * rad;
                    for (int uqm = 0; uqm < 4; uqm++)
                    {
                        double x = uqm * rad;

                        // Grid points start at (rad, rad) and advance by win 13 times, covering
                        // the square between the sources at rad and 2 rad but stopping one step
                        // short of 2 rad; with rad 5 that is 5.0 to about 9.64.
                        double yb = rad;
                        for (int j = 0; j < CS; j++)
                        {
                            double xb = rad;
                            for (int k = 0; k < CS; k++)
                            {
                                // xa and ya are the point's offsets from the current source.
                                double xa = xb - x;
                                double xa2 = xa * xa;
                                double ya = yb - y;
                                double ya2 = ya * ya;

                                // Azimuth of the point seen from the source, running from +y
                                // toward +x. For xa 1 and ya 1 it is 45 + 0 = 45; xa 1, ya -1
                                // gives -45 + 180 = 135; xa -1, ya -1 gives 45 + 180 = 225; xa -1,
                                // ya 1 gives -45 + 360 = 315. With ya zero, atan is skipped and
                                // the result is Std.C0Degree plus 90 for positive xa or 270 for
                                // negative xa.
                                double rA2 = ya.IsZero() ? Std.C0Degree : Math.Atan(xa / ya).ToDegree();
                                rA2 += AngleTable[this.GetAngleIdx(xa), this.GetAngleIdx(ya)];
                                // Moves any sum below Std.C0Degree or above Std.C360Degree back by
                                // one full turn, so GetIntensity receives an azimuth inside that
                                // range.
                                if (rA2 < Std.C0Degree)
                                {
                                    rA2 += Std.C360Degree;
                                }
                                else if (rA2 > Std.C360Degree)
                                {
                                    rA2 -= Std.C360Degree;
                                }

                                // Angle from the CDST axis: atan of the horizontal distance over
                                // CDST, converted with ToDegree for GetIntensity. A horizontal
                                // distance of 5 gives 45 degrees.
                                double fia = Math.Atan(Math.Sqrt(xa2 + ya2) / CDST);
                                double ria = calculator.GetIntensity(InterpolationType.Lin, rA2, fia.ToDegree(), false);

                                //Positionsabhängige Distanz - von Schnittpunkt zur Zone
                                double s = xa2 + ya2 + CDST2;
                                s *= Math.Sqrt(s);

                                //Akkumulation des aus Lampenlumen berechneten Faktors einer Fläche der Beleuchtungsstärkeberechnung
                                puns[j, k] += ria / s * CDST;
                                xb = xb + win;
                            }
                            yb = yb + win;
                        }
                    }
                }

                // ux collects the minimum and uy the maximum over all 196 points; starting from
                // double.MaxValue and double.MinValue lets the first point set both.
                double ux = double.MaxValue;
                double uy = double.MinValue;
                for (int j = 0; j < CS; j++)
                {
                    for (int k = 0; k < CS; k++)
                    {
                        if (puns[j, k] > uy)
                        {
                            uy = puns[j, k];
                        }

                        if (puns[j, k] < ux)
                        {
                            ux = puns[j, k];
                        }
                    }
                }

                // Uniformity as min/max. For example, min 30 and max 40 give 0.75, which passes
                // the test below and moves on to the next, wider spacing.
                sVal[i] = ux / uy;

                // Above 0.7 the next ratio is tried; at or below 0.7 the current position i
                // becomes the result.
                if (sVal[i] > 0.7)
                {
                    i += 1;
                }
                else
                {
                    index = i;
                    erg = true;
                }
            }

            // Zero arises when the first ratio already fails or when no ratio up to TMShr[9]
            // fails. Both map to 1, so the caller's (SHRIdx - 1) * 9 never goes negative.
            if (index == 0)
            {
                index = 1;
            }

            return index;
        }

        /// <summary>
        /// Returns a class from 1 to 10 for zone idx (0 to 8). j starts at 10 and drops by one for
        /// each limit the ratio reaches, checking ArrayBZLIM[idx, 8] first and column 0 last, and
        /// it stops at the first limit missed. Example for zone 0 with dr 0.4: it reaches 0.154,
        /// 0.204, 0.253, 0.297 and 0.367 but not 0.422, giving class 5. A ratio below the column 8
        /// limit keeps class 10, and one at or above column 0 gives class 1.
        /// </summary>
        private int GetBZClassIdx(int idx, double dr)
        {
            int j = 10;
            while ((j > 1) && (dr >= ArrayBZLIM[idx, j - 1 - 1]))
            {
                j--;
            }

            return j;
        }

        /// <summary>
        /// Receives the xa and ya offsets from GetSHRIdx and returns their sign class for
        /// AngleTable. IsZero is tested first, so an offset it counts as zero is never classed as
        /// positive or negative.
        /// </summary>
        private int GetAngleIdx(double angleInDegree)
        {
            if (angleInDegree.IsZero())
            {
                return 1;
            }
            else if (angleInDegree > 0.0)
            {
                return 2;
            }

            return 0;
        }
        #endregion
    }
}
