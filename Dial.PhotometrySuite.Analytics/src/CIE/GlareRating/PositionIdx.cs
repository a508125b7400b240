/*
 * Looks up a tabulated index from two ratios, hToR and tToR, and flags the combinations the table
 * does not cover. A flat array of values and its two axis arrays are handed once to the core
 * module's CreateValueTable, and Get answers every later query through the IValueTable it returns.
 * Inputs outside the covered region return positive infinity and set the caller's isValid flag to
 * false. A zero ratio also returns infinity, but it leaves that flag untouched.
 */
using Dial.PhotometrySuite.Core.MathFunctions;

namespace Dial.PhotometrySuite.Analytics.CIE.GlareRating
{
    static class PositionIdx
    {
        /// <summary>
        /// Axis for hToR: 20 evenly spaced steps of 0.1 from 0.0 to 1.9. Get rejects any hToR above
        /// 1.9, the last entry.
        /// </summary>
        private static readonly double[] HtoR = {
            0.0, 0.1, 0.2, 0.3, 0.4, 0.5, 0.6, 0.7, 0.8, 0.9,
            1.0, 1.1, 1.2, 1.3, 1.4, 1.5, 1.6, 1.7, 1.8, 1.9
        };

        /// <summary>
        /// Axis for tToR: 31 steps of 0.1 from 0.0 to 3.0, matching Get's upper bound of 3 for
        /// tToR.
        /// </summary>
        private static readonly double[] TtoR =
        {
            0.0, 0.1, 0.2, 0.3, 0.4, 0.5, 0.6, 0.7, 0.8, 0.9,
            1.0, 1.1, 1.2, 1.3, 1.4, 1.5, 1.6, 1.7, 1.8, 1.9,
            2.0, 2.1, 2.2, 2.3, 2.4, 2.5, 2.6, 2.7, 2.8, 2.9,
            3.0
        };

        /// <summary>
        /// Values run in blocks of 20, with one entry per HtoR step in each block. Taken in TtoR
        /// order, the first four blocks end with two Infinity cells, which fits Get's rule hToR
        /// &gt; 1.7 with tToR &lt; 0.4 for tToR 0.0 to 0.3. The next five blocks end with one
        /// Infinity cell, which fits hToR &gt; 1.8 with tToR &lt; 0.9 for tToR 0.4 to 0.8.
        /// </summary>
        private static readonly double[] Values = {
            1.00, 1.26, 1.53, 1.9,  2.35,  2.86, 3.5,  4.2,  5.0,  6.0,   7.0,  8.1,  9.25, 10.35, 11.7,  13.15, 
            14.7, 16.2, Inifinity, Inifinity, 1.05, 1.22, 1.46, 1.8,  2.2,   2.75, 3.4,  4.1,  4.8,  5.8,   6.8,  8.0,  
            9.1,  10.3, 11.6, 13.0, 14.6, 16.1, Inifinity, Inifinity, 1.12, 1.3,  1.5,  1.8,  2.2,   2.66, 3.18, 3.88, 
            4.6,  5.5,  6.5,  7.6,  8.75, 9.85, 11.2, 12.7, 14.0, 15.7, Inifinity, Inifinity, 1.22, 1.38, 1.6,  1.87, 
            2.25, 2.7,  3.25, 3.9,  4.6,  5.45, 6.45, 7.4,  8.4,  9.5,  10.85, 12.1, 13.7, 15.0, Inifinity, Inifinity, 1.32,
            1.47, 1.7,  1.96, 2.35, 2.8,  3.3,  3.9,  4.6,  5.4,  6.4,  7.3,  8.3,  9.4,  10.6, 11.9, 13.2, 14.6, 16.0,
            Inifinity, 1.43, 1.6,  1.82, 2.1,  2.48, 2.91, 3.4,  3.98, 4.7,  5.5,  6.4,  7.3,  8.3,  9.4,  10.5, 11.75, 
            13.0, 14.4, 15.7, Inifinity, 1.55, 1.72, 1.98, 2.3,  2.65, 3.1,  3.6,  4.1,  4.8,  5.5,  6.4,  7.35, 8.4,
            9.4, 10.5, 11.7, 13.0, 14.1, 15.4, Inifinity, 1.7,  1.88, 2.12, 2.48, 2.87, 3.3,  3.78, 4.3,  4.88, 5.6, 6.5,  
            7.4,  8.5, 9.5, 10.5, 11.7, 12.85, 14.0, 15.2, Inifinity, 1.82, 2.0,  2.32, 2.7,  3.08, 3.5,  3.92, 4.5, 5.1, 5.75, 
            6.6,  7.5,  8.6, 9.5, 10.6, 11.75, 12.8, 14.0, 15.1, Inifinity, 1.95, 2.2,  2.54, 2.9,  3.3,  3.7,  4.2, 4.75, 5.3,
            6.0,  6.75, 7.7, 8.7, 9.65, 10.75, 11.8, 12.9, 14.0, 15.0,  16.0,  2.11, 2.4,  2.75, 3.1, 3.5, 3.91, 4.4, 5.0,
            5.6,  6.2,  7.0, 7.9, 8.8, 9.75, 10.8, 11.9, 12.95, 14.0, 15.0, 16.0,  2.3, 2.55, 2.92, 3.3, 3.72, 4.2,
            4.7,  5.25, 5.8, 6.55, 7.2, 8.15, 9.0, 9.9, 10.95, 12.0, 13.0, 14.0, 15.0, 16.0,  2.4, 2.75, 3.12, 3.5, 3.9,
            4.35, 4.85, 5.5, 6.05, 6.7, 7.5, 8.3, 9.2, 10.0, 11.020, 12.1, 13.1, 14.0, 15.0, 16.0,  2.55, 2.9, 3.3,
            3.7,  4.2,  4.65, 5.2, 5.7, 6.3, 7.0, 7.7, 8.55, 9.35, 10.2, 11.2, 12.25, 13.2, 14.0, 15.0, 16.0,  2.7, 
            3.1, 3.5, 3.9, 4.35, 4.85, 5.35, 5.85, 6.5, 7.25, 8.0, 8.7, 9.5, 10.4, 11.4, 12.4, 13.25, 14.05, 15.0, 
            16.0,  2.85, 3.15, 3.65, 4.1, 4.55, 5.00, 5.5, 6.2, 6.8, 7.5, 8.2, 8.85, 9.7, 10.55, 11.5, 12.5, 13.3, 
            14.05, 15.02, 16.0,  2.95, 3.4, 3.8, 4.25, 4.75, 5.2, 5.75, 6.3, 7.0, 7.65, 8.4, 9.0, 9.8, 10.8, 11.75, 12.6, 
            13.4, 14.2, 15.1, 16.0,  3.10, 3.55, 4.00, 4.50, 4.90, 5.4, 5.95, 6.5, 7.2, 7.8, 8.5, 9.2, 10.0, 10.85, 11.85, 
            12.75, 13.45, 14.2, 15.1, 16.0,  3.25, 3.7, 4.2, 4.65, 5.1, 5.6, 6.1, 6.75, 7.4, 8.0, 8.65, 9.35, 10.1, 11.0, 11.9, 
            12.8, 13.5, 14.2, 15.1, 16.0,  3.43, 3.86, 4.30, 4.75, 5.20, 5.7, 6.30, 6.9, 7.5, 8.17, 8.8, 9.5, 10.2, 11.0, 12.0, 
            12.82, 13.55, 14.2, 15.1, 16.0,  3.5, 4.0, 4.5, 4.9, 5.35, 5.80, 6.4, 7.1, 7.7, 8.3, 8.9, 9.6, 10.4, 11.1, 12.0, 
            12.85, 13.6, 14.3, 15.1, 16.0,  3.6, 4.17, 4.65, 5.05, 5.50, 6.0, 6.6, 7.2, 7.82, 8.45, 9.0, 9.75, 10.5, 11.2, 12.1, 
            12.9, 13.7, 14.35, 15.1, 16.0,  3.75, 4.25, 4.72, 5.2, 5.6, 6.10, 6.7, 7.35, 8.0, 8.55, 9.15, 9.85, 10.6, 11.3, 12.1, 
            12.9, 13.7, 14.4, 15.15, 16.0,  3.85, 4.35, 4.8, 5.25, 5.7, 6.22, 6.8, 7.4, 8.1, 8.65, 9.3, 9.9, 10.7, 11.4, 12.2, 
            12.95, 13.7, 14.4, 15.2, 16.0,  3.95, 4.4, 4.9, 5.35, 5.8, 6.3, 6.9, 7.5, 8.2, 8.8, 9.4, 10.0, 10.8, 11.5, 12.25, 
            13.0, 13.75, 14.45, 15.2, 16.0,  4.0, 4.50, 4.95, 5.40, 5.85, 6.4, 6.95, 7.55, 8.25, 8.85, 9.50, 10.05, 10.85, 
            11.55, 12.3, 13.0, 13.8, 14.5, 15.25, 16.0,  4.07, 4.55, 5.05, 5.47, 5.95, 6.45, 7.0, 7.65, 8.35, 8.95, 9.55, 
            10.1, 10.9, 11.6, 12.32, 13.0, 13.8, 14.5, 15.25, 16.0,  4.1, 4.6, 5.1, 5.53, 6.0, 6.50, 7.05, 7.7, 8.4, 9.0, 9.6, 
            10.16, 10.92, 11.63, 12.35, 13.0, 13.8, 14.5, 15.25, 16.0,  4.15, 4.62, 5.15, 5.56, 6.05, 6.55, 7.08, 7.73, 8.45, 
            9.05, 9.65, 10.2, 10.95, 11.65, 12.35, 13.0, 13.8, 14.5, 15.25, 16.0,  4.2, 4.65, 5.17, 5.6, 6.07, 6.57, 7.12, 7.75,
            8.5, 9.1, 9.7, 10.23, 10.95, 11.65, 12.35, 13.0, 13.8, 14.5, 15.25, 16.0,  4.22, 4.67, 5.2, 5.65, 6.12, 6.6, 7.15,
            7.8, 8.55, 9.12, 9.7, 10.23, 10.95, 11.65, 12.35, 13.00, 13.8, 14.5, 15.25, 16.0
        };

        /// <summary>
        /// Built once during static initialization and shared by every Get call.
        /// </summary>
        private static readonly Dial.PhotometrySuite.Core.Public.IValueTable ValueTable = Dial.PhotometrySuite.Core.Module.CreateValueTable(Values, HtoR, TtoR);

        /// <summary>
        /// A const is substituted at compile time, so Values can use it even though it is declared
        /// after that array.
        /// </summary>
        private const double Inifinity = double.PositiveInfinity;

        /// <summary>
        /// Returns the table value for the two ratios and writes isValid only on the range-checked
        /// paths. Example: hToR 1.75 with tToR 0.3 trips the first clause and yields infinity with
        /// isValid false. hToR 1.75 with tToR 0.5 passes all three clauses and is looked up.
        /// </summary>
        public static double Get(double hToR, double tToR, ref bool isValid)
        {
            // A zero ratio short-circuits to infinity before the range test, so isValid keeps
            // whatever value the caller passed in.
            if (hToR.IsZero() || tToR.IsZero())
            {
                return Inifinity;
            }

            // The first two clauses keep queries out of the Infinity corner of Values. The third
            // keeps both ratios within the axis maxima of 1.9 and 3.0.
            if ((hToR > 1.7 && tToR < 0.4) ||
                (hToR > 1.8 && tToR < 0.9) ||
                (hToR > 1.9 || tToR > 3))

            {
                isValid = false;
                return Inifinity;
            }

            // Set before the lookup, so isValid is true whenever a query inside the covered region
            // reaches the table.
            isValid = true;
            return ValueTable.GetValueFromTable(hToR, tToR);
        }


    }
}
