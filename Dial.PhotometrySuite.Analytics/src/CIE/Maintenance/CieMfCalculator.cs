using System;

using Dial.PhotometrySuite.Core.Public;
using Dial.PhotometrySuite.Analytics.Public;

namespace Dial.PhotometrySuite.Analytics.CIE.Maintenance
{
    /// <summary>
    /// Default values
    /// </summary>
    internal class CieDefaults
    {
        /// <summary>
        /// CIE 97:2005 default value for burning hours [h]
        /// </summary>
        public const int StandardBurningHours = 1000;

        /// <summary>
        /// CIE 97:2005 default value for lamp burning time (survival factor)
        /// </summary>
        public const double SurvivalFactor = 1.0;

        /// <summary>
        /// CIE 97:2005 default value for lumen maintenance factor
        /// </summary>
        public const double LumenMaintenanceFactor = 1.0;
    }


    /// <summary>
    /// Calculate C97:2005 maintenance factors
    /// </summary>
    /// <remarks>
    /// This module calculates the maintenance factor according
    /// to the CIE 97 lighting guide
    /// </remarks>
    internal class CieMfCalculator : ICieMfCalculator
    {
        /// <summary>
        /// Starts empty. It is used only to interpolate over the arrays handed to each call.
        /// </summary>
        protected readonly IValueTable ValueTable = Core.Module.CreateValueTable([], [], []);

        /// <summary>
        /// Get user defined lumen maintenance factor
        /// </summary>
        /// <param name="burningTimes">Array of burning times</param>
        /// <param name="pValues">Array of P values</param>
        /// <param name="nValues">Number of elements in arrays (that should be equal)</param>
        /// <param name="burningTime">Burning time</param>
        /// <param name="immediateLampReplacement">Lamps replaced instantly instead of group replacement</param>
        /// <returns>LLMF value</returns>
        public double GetUserDefinedLlmf(int[] burningTimes, double[] pValues, int nValues, int burningTime, bool immediateLampReplacement)
        {
            // Only the array lengths are compared. nValues is trusted to be within them, and
            // burningTimes is treated as ascending by the range checks that follow.
            if (burningTimes.Length != pValues.Length)
                throw new ArgumentException("Array sizes must be equal!");

            //no values: LLMF = 1
            if (nValues == 0) { return 1.0; }

            //use smallest value when using range before min value
            if (burningTime < burningTimes[0]) { return pValues[0]; }

            //if after last value
            if (burningTime > burningTimes[nValues - 1])
            {
                //if single lamp replacement: use last value
                if (immediateLampReplacement) { return pValues[nValues - 1]; }

                //group replacement: LLMF = 0
                return 0.0;
            }

            // From here burningTime lies within the first and last table times, so the value is
            // interpolated from the table.
            return ValueTable.GetValueFromParams(burningTimes, pValues, nValues, burningTime);
        }


        /// <summary>
        /// Get user defined lamp survival factor
        /// </summary>
        /// <param name="burningTimes">Array of burning times</param>
        /// <param name="pValues">Array of P values</param>
        /// <param name="nValues">Number of elements in arrays (that should be equal)</param>
        /// <param name="burningTime">Burning time</param>
        /// <param name="immediateLampReplacement">Lamps replaced instantly instead of group replacement</param>
        /// <returns></returns>
        public double GetUserDefinedLsf(int[] burningTimes, double[] pValues, int nValues, int burningTime, bool immediateLampReplacement)
        {
            // Immediate replacement returns 1 whatever the table holds, but only after the length
            // check has passed.
            if (burningTimes.Length != pValues.Length)
                throw new ArgumentException("Array sizes must be equal!");

            //single lamp replacement: LSF = 1
            if (immediateLampReplacement) { return 1.0; }

            //no values: LSF = 1
            if (nValues == 0) { return 1.0; }

            // Before the first table time, the first value is used. After the last time, all lamps
            // count as failed, so the result is 0.
            if (burningTime < burningTimes[0]) { return pValues[0]; }
            if (burningTime > burningTimes[nValues - 1]) { return 0.0; }

            // Inside the table range, the same interpolation as for LLMF is used.
            return ValueTable.GetValueFromParams(burningTimes, pValues, nValues, burningTime);
        }
    }
}
