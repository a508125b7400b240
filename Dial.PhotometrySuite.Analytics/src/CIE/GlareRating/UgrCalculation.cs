/*
 * Builds a unified glare rating table for the first light-emitting object of the photometry data,
 * for a crosswise and an endwise viewing direction. The constructor sizes a square grid of
 * luminaire positions from the spacing factor and mounting height. GetUgrTableResults then runs
 * its steps in a fixed order: it fills a glare term for every grid position in each direction,
 * sums these over each room size into uncorrected values, and corrects them with utilization
 * factors for each reflectance set. It then derives spread figures for three block sizes and
 * matches a 6×6 sub-table against the built-in standard tables to find a correction summand. The
 * two luminance arrays and the uncorrected values are the state these steps share, so each later
 * step needs the earlier ones to have run in the same call.
 */
using System;
using System.Collections.Generic;
using Dial.PhotometrySuite.Analytics.CIE.Utilization;
using Dial.PhotometrySuite.Analytics.DataInterface;
using Dial.PhotometrySuite.Core.MathFunctions;
using Dial.PhotometrySuite.Core.Public;
using Dial.PhotometrySuite.Analytics.Public;

namespace Dial.PhotometrySuite.Analytics.CIE.GlareRating
{
    class UgrCalculation : IUgrMethod
    {
        IPhotometryData _data;
        ILightEmittingObject _leo;
        ILightDistribution _ld;
        double _flux;
        /// <summary>
        /// Edge length of the square position grid. It is always even because the constructor
        /// doubles a ceiling, so half of it splits the columns into two mirrored halves.
        /// </summary>
        int _luminaireCount;
        /// <summary>
        /// Glare terms stored row by row at row * _luminaireCount + column. Row n holds positions
        /// at x = _shr + n * _shr * _height, and the columns mirror in y around _luminaireCount /
        /// 2.
        /// </summary>
        double[] _luminancesForEndwise;
        double[] _luminancesForCrosswise;
        /// <summary>
        /// Holds one uncorrected value per room size and reflectance row, at index dimensionRow *
        /// CountOfReflections + reflectionRow. CalculateUncorrectedUgrResults fills it and
        /// CalculateCorrectedUgrResults reads it.
        /// </summary>
        readonly Dictionary<ViewDirection, double[]> _uncorrectedUgrValues;
        /// <summary>
        /// The matching loops read CountOfStdTables - 1 tables, which matches the 15 rows of
        /// _standardTables. They reject a table whose spread exceeds CountOfStdTables - 2.
        /// </summary>
        int CountOfStdTables = 16;
        /// <summary>
        /// Spacing in multiples of the height: 1.0 for Shr100, 0.25 otherwise.
        /// </summary>
        double _shr;
        double _height;
        /// <summary>
        /// Each row holds 36 values in the same flat 6×6 layout as the table built in
        /// CalculateCorrectionSummands, so entry idx here lines up with table[idx] in
        /// CalculateError.
        /// </summary>
        double[,] _standardTables = new double[,] {
        {  20.0,  20.0,  20.0,  20.0,  20.0,  20.0,  20.0,  20.0,  20.0,  20.0,  20.0,  20.0,  20.0,  20.0,  20.0,  20.0,  20.0,  20.0,  20.0,  20.0,  20.0,  20.0,  20.0,  20.0,  20.0,  20.0,  20.0,  20.0,  20.0,  20.0,  20.0,  20.0,  20.0,  20.0,  20.0,  20.0, },
        {  19.0,  19.4,  19.5,  19.5,  19.5,  19.5,  19.3,  19.7,  19.9,  19.9,  19.9,  19.9,  19.4,  19.8,  19.9,  20.0,  20.0,  20.0,  19.4,  19.8,  19.9,  20.0,  20.0,  20.0,  19.4,  19.8,  19.9,  20.0,  20.0,  20.0,  19.4,  19.8,  19.9,  20.0,  20.0,  20.0, },
        {  18.0,  18.5,  18.7,  18.8,  18.8,  18.8,  18.7,  19.2,  19.5,  19.6,  19.6,  19.6,  18.8,  19.4,  19.7,  19.8,  19.9,  19.9,  18.9,  19.5,  19.8,  19.9,  20.0,  20.0,  18.9,  19.5,  19.8,  20.0,  20.0,  20.0,  18.9,  19.5,  19.8,  20.0,  20.0,  20.0, },
        {  17.0,  17.6,  17.9,  18.0,  18.0,  18.0,  17.9,  18.6,  18.9,  19.1,  19.1,  19.2,  18.2,  18.9,  19.3,  19.5,  19.6,  19.6,  18.4,  19.1,  19.5,  19.8,  19.8,  19.9,  18.4,  19.1,  19.6,  19.8,  19.9,  19.9,  18.5,  19.2,  19.6,  19.9,  19.9,  20.0, },
        {  16.0,  16.6,  17.0,  17.1,  17.2,  17.2,  17.2,  17.9,  18.4,  18.6,  18.7,  18.7,  17.6,  18.4,  18.9,  19.2,  19.2,  19.3,  17.9,  18.7,  19.2,  19.6,  19.7,  19.7,  18.0,  18.8,  19.3,  19.7,  19.8,  19.9,  18.0,  18.8,  19.4,  19.8,  19.8,  20.0, },
        {  15.0,  15.7,  16.1,  16.3,  16.3,  16.3,  16.5,  17.3,  17.8,  18.0,  18.1,  18.2,  17.0,  17.8,  18.4,  18.8,  18.9,  18.9,  17.4,  18.3,  18.9,  19.3,  19.5,  19.6,  17.5,  18.4,  19.1,  19.5,  19.7,  19.8,  17.6,  18.5,  19.2,  19.6,  19.8,  20.0, },
        {  14.0,  14.7,  15.2,  15.4,  15.5,  15.5,  15.7,  16.5,  17.1,  17.4,  17.5,  17.6,  16.4,  17.3,  17.9,  18.3,  18.4,  18.5,  16.9,  17.8,  18.5,  19.0,  19.2,  19.4,  17.1,  18.0,  18.8,  19.3,  19.5,  19.7,  17.2,  18.2,  18.9,  19.5,  19.8,  20.0, },
        {  13.0,  13.8,  14.3,  14.6,  14.6,  14.6,  14.9,  15.8,  16.4,  16.8,  16.9,  17.0,  15.7,  16.7,  17.4,  17.8,  18.0,  18.1,  16.4,  17.4,  18.2,  18.7,  19.0,  19.1,  16.6,  17.7,  18.5,  19.1,  19.4,  19.6,  16.8,  17.9,  18.7,  19.4,  19.7,  20.0, },
        {  12.0,  12.8,  13.4,  13.7,  13.7,  13.8,  14.1,  15.0,  15.7,  16.1,  16.3,  16.3,  15.0,  16.0,  16.8,  17.3,  17.5,  17.6,  15.9,  16.9,  17.8,  18.4,  18.7,  18.9,  16.2,  17.3,  18.2,  18.9,  19.2,  19.5,  16.5,  17.6,  18.5,  19.3,  19.6,  20.0, },
        {  11.0,  11.9,  12.5,  12.8,  12.9,  12.9,  13.3,  14.3,  15.0,  15.4,  15.6,  15.7,  14.4,  15.4,  16.2,  16.8,  17.0,  17.1,  15.3,  16.4,  17.3,  18.0,  18.4,  18.6,  15.8,  16.9,  17.8,  18.6,  19.0,  19.3,  16.1,  17.3,  18.3,  19.1,  19.6,  20.0, },
        {  10.0,  10.9,  11.5,  11.9,  12.0,  12.0,  12.5,  13.5,  14.2,  14.8,  14.9,  15.0,  13.7,  14.7,  15.6,  16.2,  16.5,  16.6,  14.8,  15.9,  16.9,  17.7,  18.0,  18.3,  15.3,  16.5,  17.5,  18.4,  18.8,  19.2,  15.8,  17.0,  18.1,  19.0,  19.5,  20.0, },
        {   9.0,   9.9,  10.6,  11.0,  11.1,  11.1,  11.6,  12.7,  13.5,  14.0,  14.2,  14.3,  12.9,  14.0,  14.9,  15.6,  15.9,  16.1,  14.2,  15.4,  16.4,  17.2,  17.6,  18.0,  14.9,  16.1,  17.1,  18.1,  18.5,  19.0,  15.5,  16.7,  17.8,  18.9,  19.4,  20.0, },
        {   8.0,   8.9,   9.6,  10.1,  10.2,  10.2,  10.8,  11.8,  12.7,  13.2,  13.5,  13.6,  12.2,  13.3,  14.2,  15.0,  15.3,  15.5,  13.7,  14.9,  15.9,  16.8,  17.2,  17.6,  14.4,  15.7,  16.8,  17.7,  18.3,  18.8,  15.2,  16.5,  17.6,  18.7,  19.4,  20.0, },
        {  11.9,  13.0,  13.6,  14.1,  14.3,  14.4,  13.4,  14.7,  15.4,  16.1,  16.5,  16.7,  14.0,  15.4,  16.2,  17.1,  17.5,  17.9,  14.4,  15.9,  16.8,  17.9,  18.4,  19.0,  14.6,  16.0,  17.0,  18.1,  18.8,  19.5,  14.7,  16.2,  17.1,  18.4,  19.1,  20.0, },
        {  12.7,  13.6,  14.1,  14.5,  14.6,  14.7,  14.3,  15.4,  15.9,  16.5,  16.7,  16.9,  15.0,  16.1,  16.8,  17.5,  17.8,  18.0,  15.5,  16.7,  17.4,  18.3,  18.7,  19.1,  15.7,  16.9,  17.7,  18.6,  19.1,  19.6,  15.8,  17.1,  17.8,  18.8,  19.4,  20.0, },
        };
        double[,] _utilisationTable;

        /// <summary>
        /// CalculateStandardVariations makes one pass per entry, using block sizes 4, 6 and 8.
        /// </summary>
        public double[] DistanceFactor { get; } = new double[] { 1.0, 1.5,  2.0 };
        /// <summary>
        /// Room sizes in multiples of the height. The first value spans the mirrored columns and
        /// the second spans the rows. The first six rows all start with 2, and their second values
        /// 2 to 12 also form both axes of the 6×6 table in CalculateCorrectionSummands.
        /// </summary>
        public int[,] Dimensions { get; } = new int[,]
        {
            { 2,  2 },
            { 2,  3 },
            { 2,  4 },
            { 2,  6 },
            { 2,  8 },
            { 2, 12 },
            { 4,  2 },
            { 4,  3 },
            { 4,  4 },
            { 4,  6 },
            { 4,  8 },
            { 4, 12 },
            { 8,  4 },
            { 8,  6 },
            { 8,  8 },
            { 8, 12 },
            {12,  4 },
            {12,  6 },
            {12,  8 },
        };
        /// <summary>
        /// Each row is one set of three values passed in order to CalculateUtilizationFactors. The
        /// third value also scales the interplay term in CalculateCorrectedUgrResults.
        /// </summary>
        public double[,] Reflections { get; } = new double[,]
        {
            {0.7, 0.5, 0.2},
            {0.7, 0.3, 0.2},
            {0.5, 0.5, 0.2},
            {0.5, 0.3, 0.2},
            {0.3, 0.3, 0.2}
        };
        readonly UgrTableSize _ugrTableSize;

        /// <summary>
        /// Only the first object in Leos is rated. A flux that is zero by IsZero falls back to the
        /// distribution's total flux, which later becomes the ReferenceFlux of the results.
        /// </summary>
        public UgrCalculation(IPhotometryData data, UgrShr shr, double flux, double height = 2)
        {
            _data = data;
            _ld = data.ReadModel.Leos[0].Photometry.LightDistribution;
            _leo = data.ReadModel.Leos[0];
            _shr = shr == UgrShr.Shr100 ? 1.0 : 0.25;
            _height = height;

            // Finds the largest room edge in height multiples, scanning as many rows as
            // CountOfDimensions gives; over all 19 built-in rows this is 12.
            double maxDimension = 0;
            for (int i = 0; i < _ugrTableSize.CountOfDimensions; i++)
            {
                if (Dimensions[i, 0] > maxDimension)
                    maxDimension = Dimensions[i, 0];
                if (Dimensions[i, 1] > maxDimension)
                    maxDimension = Dimensions[i, 1];
            }

            _flux = flux.IsZero() ? _ld.TotalFlux : flux;
            // The grid is symmetric around the observer axis, so both sides are covered. With the
            // defaults (height 2, factor 1) and a largest edge of 12: ceil(12 / 2) * 2 = 12
            // luminaires per row, 144 grid cells.
            _luminaireCount = Convert.ToInt32(Math.Ceiling(maxDimension / (_shr * _height)) * 2);
            // For any shr other than Shr100 at height 2, the grid grows to ceil(12 / 0.5) * 2 = 48
            // per row, which is 2304 cells per array. Sizing from the largest edge keeps every
            // index used by the summing loops inside these arrays.
            _luminancesForEndwise = new double[_luminaireCount * _luminaireCount];
            _luminancesForCrosswise = new double[_luminaireCount * _luminaireCount];
            _uncorrectedUgrValues = new Dictionary<ViewDirection, double[]>
            {
                { ViewDirection.Crosswise, new double[_ugrTableSize.CountOfUgrEntries] },
                { ViewDirection.Endwise, new double[_ugrTableSize.CountOfUgrEntries] },
            };
        }

        /// <summary>
        /// Runs the main constructor first, then replaces the reflectance rows. The replacement
        /// needs at least CountOfReflections rows of three values, because
        /// CalculateCorrectedUgrResults reads that many.
        /// </summary>
        public UgrCalculation(IPhotometryData data, UgrShr shr, double flux, double[,] reflections, double height = 2)
            : this(data, shr, flux, height)
        {
            Reflections = reflections;
        }

        /// <summary>
        /// Each call recomputes every array from scratch, so the step order matters. Luminances
        /// come first because all later steps read them, and uncorrected values must exist before
        /// the corrected ones.
        /// </summary>
        public IUgrTableResults GetUgrTableResults()
        {
            var result = new UgrTableResults(_flux);
            CalculateLuminanceValues();
            CalculateUncorrectedUgrResults();
            CalculateCorrectedUgrResults(result);
            CalculateStandardVariations(result);
            CalculateCorrectionSummands(result);
            return result;
        }

        /// <summary>
        /// Fills both luminance arrays by walking one half of the columns and writing each computed
        /// term twice, once at the mirrored column on each side of the centre.
        /// </summary>
        void CalculateLuminanceValues()
        {
            double factor = _shr * _height;
            double limitInt = _luminaireCount / 2.0;

            for (int m = 0; m < limitInt; m++)
            {
                // Positions start at _shr and step by _shr * _height. With Shr100 at height 2,
                // rows and columns sit at 1, 3, 5 and so on.
                double y = _shr + m * factor;
                for (int n = 0; n < _luminaireCount; n++)
                {
                    double x = _shr + n * factor;

                    // For 12 columns, limitInt is 6. So m = 0 writes columns 6 and 5, m = 1 writes
                    // columns 7 and 4, and so on outward.
                    int p1 = (int)(_luminaireCount * n + (limitInt + m));
                    int p2 = (int)(_luminaireCount * n + (limitInt - 1.0 - m));

                    bool pInRange = true;
                    // PositionIdx.Get clears pInRange for positions it cannot rate. Those cells
                    // are set to zero and add nothing to any sum.
                    double pidx = PositionIdx.Get(_height / x, y / x, ref pInRange);

                    if (pInRange)
                    {
                        double squaredDistance = x * x + y * y + (_height * _height);
                        // Both angles are in degrees. Since x and y are positive, planeAngle lies
                        // between 0 and 90. For x = y = 1 at height 2 it is 45, and the vertical
                        // angle is about 35.3.
                        double vertAngle = Math.Atan(Math.Sqrt(x * x + y * y) / _height).ToDegree();
                        double planeAngle = Math.Atan(y / x).ToDegree();

                        // Crosswise reads the two mirrored sides at 360 - planeAngle and
                        // planeAngle. Endwise turns the plane by 90 degrees, giving 90 -
                        // planeAngle and 90 + planeAngle. At 45 that is 315 and 45 crosswise, and
                        // 45 and 135 endwise.
                        double planeAngleInRange = 360.0 - planeAngle;
                        double luminance = GetDirectLuminance(planeAngleInRange, vertAngle, squaredDistance, pidx);
                        _luminancesForCrosswise[p1] = luminance;

                        luminance = GetDirectLuminance(planeAngle, vertAngle, squaredDistance, pidx);
                        _luminancesForCrosswise[p2] = luminance;

                        planeAngleInRange = 90.0 - planeAngle;
                        luminance = GetDirectLuminance(planeAngleInRange, vertAngle, squaredDistance, pidx);
                        _luminancesForEndwise[p1] = luminance;

                        planeAngleInRange = 90.0 + planeAngle;
                        luminance = GetDirectLuminance(planeAngleInRange, vertAngle, squaredDistance, pidx);
                        _luminancesForEndwise[p2] = luminance;
                    }
                    else
                    {
                        _luminancesForEndwise[p2] = 0.0;
                        _luminancesForEndwise[p1] = 0.0;
                        _luminancesForCrosswise[p2] = 0.0;
                        _luminancesForCrosswise[p1] = 0.0;
                    }
                }
            }
        }


        /// <summary>
        /// Builds a 6×6 table of uncorrected values stored at q * 6 + t, with both axes taken from
        /// the second values of the first six Dimensions rows. It then finds the closest standard
        /// table and stores that index and its offset, plus the flux term, in the results.
        /// </summary>
        private void CalculateCorrectionSummands(UgrTableResults ugrResults)
        {
            double[] tableCrosswise = new double[36];
            double[] tableEndwise = new double[36];

            double factor = 1.0 / (Math.Pow(_shr * _height, 2.0));
            factor *= 1000.0 / 31.41592653589793;
            double frac1 = 1.0 / (_shr * _height);
            double frac2 = frac1 * 2.0;

            int limitInt = _luminaireCount / 2;
            for (int t = 0; t < 6; t++)
            {
                double rtn1 = Dimensions[t, 1] * frac1;
                for (int q = 0; q < 6; q++)
                {
                    double rtn2 = Dimensions[q, 1] * frac2;

                    double sumEndwise = 0.0;
                    double sumCrosswise = 0.0;

                    // The bounds are doubles, so the loops effectively run to their ceiling. With
                    // Shr100 at height 2, edge 3 gives rtn1 = 1.5 and thus two column pairs, where
                    // the truncating cast in CalculateUncorrectedUgrResults gives one.
                    for (int i = 0; i < rtn1; i++)
                    {
                        for (int k = 0; k < rtn2; k++)
                        {
                            int p1 = _luminaireCount * k + limitInt + i;
                            int p2 = _luminaireCount * k + (limitInt - 1 - i);

                            sumEndwise += _luminancesForEndwise[p2] + _luminancesForEndwise[p1];
                            sumCrosswise += _luminancesForCrosswise[p2] + _luminancesForCrosswise[p1];
                        }
                    }

                    // A sum of zero stays zero and never reaches Log10, which would return
                    // negative infinity.
                    if (!sumEndwise.IsZero())
                        sumEndwise = 8.0 * Math.Log10(sumEndwise * 0.25 / factor);
                    if (!sumCrosswise.IsZero())
                        sumCrosswise = 8.0 * Math.Log10(sumCrosswise * 0.25 / factor);

                    tableCrosswise[q * 6 + t] = sumCrosswise;
                    tableEndwise[q * 6 + t] = sumEndwise;
                }
            }

            // When no standard table fits, the index is stored as -1 and the summand as 0, which
            // UgrTableResults prints as dashes.
            if (GetStdTableIndexAndCorrectionAddend(tableCrosswise, out int stdTableIdx, out double summand))
            {
                var sum = summand;
                // Luminances were taken at Std.ReferenceFlux, so this term rescales to the actual
                // flux. A flux twice as large adds 8 * log10(2), about 2.41.
                sum += 8.0 * Math.Log10(ugrResults.ReferenceFlux / Std.ReferenceFlux);
                ugrResults.StdTableIndicies[ViewDirection.Crosswise] = stdTableIdx;
                ugrResults.CorrectionSummands[ViewDirection.Crosswise] = sum;
            }
            else
            {
                ugrResults.StdTableIndicies[ViewDirection.Crosswise] = -1;
                ugrResults.CorrectionSummands[ViewDirection.Crosswise] = 0;
            }

            if (GetStdTableIndexAndCorrectionAddend(tableEndwise, out stdTableIdx, out summand))
            {
                var sum = summand;
                sum += 8.0 * Math.Log10(ugrResults.ReferenceFlux / Std.ReferenceFlux);
                ugrResults.StdTableIndicies[ViewDirection.Endwise] = stdTableIdx;
                ugrResults.CorrectionSummands[ViewDirection.Endwise] = sum;
            }
            else
            {
                ugrResults.StdTableIndicies[ViewDirection.Endwise] = -1;
                ugrResults.CorrectionSummands[ViewDirection.Endwise] = 0;
            }
        }

        /// <summary>
        /// For block sizes 4, 6 and 8, sums the grid in repeating blocks of size × size/2 cells.
        /// Per direction, it stores 8 * log10(max / mean) and 8 * log10(min / mean) of those block
        /// sums at indices 2j and 2j + 1.
        /// </summary>
        private void CalculateStandardVariations(UgrTableResults results)
        {
            double minA;
            double minB;
            double maxA;
            double maxB;

            for (int j = 0; j < DistanceFactor.Length; j++)
            {
                int localDimensions = j * 2 + 4;
                // Uses integer division: with 12 columns, size 4 gives 3 and size 8 gives 1. The
                // inner loops run countOfEvaluations - 1 times each, so at 1 they never run. All
                // sums then stay zero, the means are zero, and both variations are stored as 0.
                int countOfEvaluations = _luminaireCount / localDimensions;
                int variationsArrayLength = localDimensions * (localDimensions / 2);
                var localLuminancesCrosswise = new double[variationsArrayLength];
                var localLuminancesEndwise = new double[variationsArrayLength];

                for (int i = 0; i < variationsArrayLength; i++)
                {
                    localLuminancesCrosswise[i] = 0;
                    localLuminancesEndwise[i] = 0;
                }

                int count = 0;
                for (int n = 0; n < localDimensions; n++)
                {
                    for (int m = 0; m < (localDimensions / 2); m++)
                    {
                        for (int i = 0; i < countOfEvaluations - 1; i++)
                        {
                            for (int k = 0; k < countOfEvaluations - 1; k++)
                            {
                                // Cell (n, m) collects the same offset from every repeated block:
                                // columns m + i * size and rows n + k * size.
                                int idxM = m + i * localDimensions;
                                int idxN = n + k * localDimensions;
                                localLuminancesCrosswise[count] += _luminancesForCrosswise[idxN * _luminaireCount + idxM];
                                localLuminancesEndwise[count] += _luminancesForEndwise[idxN * _luminaireCount + idxM];
                            }
                        }
                        count++;
                    }
                }

                maxA = double.NegativeInfinity;
                maxB = double.NegativeInfinity;
                minA = double.PositiveInfinity;
                minB = double.PositiveInfinity;
                double mean2 = 0;
                double mean1 = 0;

                for (int i = 0; i < variationsArrayLength; i++)
                {
                    mean1 += localLuminancesEndwise[i];
                    if (localLuminancesEndwise[i] > maxB)
                        maxB = localLuminancesEndwise[i];
                    if (localLuminancesEndwise[i] < minB)
                        minB = localLuminancesEndwise[i];

                    mean2 += localLuminancesCrosswise[i];
                    if (localLuminancesCrosswise[i] > maxA)
                        maxA = localLuminancesCrosswise[i];
                    if (localLuminancesCrosswise[i] < minA)
                        minA = localLuminancesCrosswise[i];
                }

                mean1 /= variationsArrayLength;
                mean2 /= variationsArrayLength;

                // Zero extremes are raised to double.Epsilon so that Log10 stays finite. A zero
                // mean is handled separately below.
                if (maxA.IsZero()) maxA = double.Epsilon;
                if (minA.IsZero()) minA = double.Epsilon;
                if (maxB.IsZero()) maxB = double.Epsilon;
                if (minB.IsZero()) minB = double.Epsilon;

                int index = j * 2;
                if (!mean2.IsZero())
                {
                    results.Variations[ViewDirection.Crosswise][index] = 8 * Math.Log10(maxA / mean2);
                    results.Variations[ViewDirection.Crosswise][index + 1] = 8 * Math.Log10(minA / mean2);
                }
                else
                {
                    results.Variations[ViewDirection.Crosswise][index] = 0.0;
                    results.Variations[ViewDirection.Crosswise][index + 1] = 0.0;
                }

                if (!mean1.IsZero())
                {
                    results.Variations[ViewDirection.Endwise][index] = 8 * Math.Log10(maxB / mean1);
                    results.Variations[ViewDirection.Endwise][index + 1] = 8 * Math.Log10(minB / mean1);
                }
                else
                {
                    results.Variations[ViewDirection.Endwise][index] = 0.0;
                    results.Variations[ViewDirection.Endwise][index + 1] = 0.0;
                }
            }
        }

        /// <summary>
        /// For each room size and reflectance row, starts from the uncorrected value and subtracts
        /// 8 * log10 of a term built from two utilization factors. It then adds the flux term.
        /// </summary>
        void CalculateCorrectedUgrResults(UgrTableResults results)
        {
            // The utilization factors come from the flux code that the CIE calculator derives for
            // the same data.
            var util = new UtilizationFactor(Module.CreateCieCalculator().GetFluxCode(_data, 0.0));
            for (int i = 0; i < _ugrTableSize.CountOfDimensions; i++)
            {
                double dimension1 = Dimensions[i, 0] * _height;
                double dimension2 = Dimensions[i, 1] * _height;
                // Computes X * Y / ((X + Y) * H), where each side is its size times the height.
                // For the row {4, 8} at height 2 this is 8 * 16 / 24 / 2, about 2.67.
                double roomIdx = (dimension1 * dimension2) / (dimension1 + dimension2) / _height;
                for (int j = 0; j < _ugrTableSize.CountOfReflections; j++)
                {
                    util.CalculateUtilizationFactors(0.0, roomIdx, Reflections[j, 0], Reflections[j, 1], Reflections[j, 2], out double _, out double _, out double utilizationInterplay);
                    // The second call uses all-zero values as a baseline. Only the third output of
                    // each call is kept.
                    util.CalculateUtilizationFactors(0, roomIdx, 0.0, 0.0, 0.0, out double _, out double _, out double utilizationNormal);
                    // Computes 5 * (1 + third value) * interplay factor minus 5 * baseline factor.
                    // Its Log10 is finite only while this result is positive.
                    double utilizationFactorQuotient = 5 * (1 + Reflections[j, 2]) * utilizationInterplay - 5 * utilizationNormal;
                    int index = i * _ugrTableSize.CountOfReflections + j;

                    results.UgrValues[ViewDirection.Endwise][index] = _uncorrectedUgrValues[ViewDirection.Endwise][index] - 8 * Math.Log10(utilizationFactorQuotient);
                    results.UgrValues[ViewDirection.Crosswise][index] = _uncorrectedUgrValues[ViewDirection.Crosswise][index] - 8 * Math.Log10(utilizationFactorQuotient);

                    results.UgrValues[ViewDirection.Endwise][index] += 8 * Math.Log10(results.ReferenceFlux / Std.ReferenceFlux);
                    results.UgrValues[ViewDirection.Crosswise][index] += 8 * Math.Log10(results.ReferenceFlux / Std.ReferenceFlux);
                }
            }
        }

        /// <summary>
        /// For each room size, sums both luminance grids over a rectangle of mirrored column pairs
        /// and rows, and turns the sum into 8 * log10(sum * 0.25 / factor). That one value is
        /// copied to every reflectance entry of the size, since reflectances only enter at the
        /// correction step.
        /// </summary>
        private void CalculateUncorrectedUgrResults()
        {
            // factor = 1000 / (31.4159... * (_shr * _height)^2). With Shr100 at height 2 it is
            // about 7.96.
            double factor = 1 / Math.Pow(_shr * _height, 2);
            factor *= 1000.0 / 31.41592653589793;
            double frac1 = 1.0 / (_shr * _height);
            double frac2 = frac1 * 2.0;

            double sumCrosswise = 0.0;
            double sumEndwise = 0.0;
            int limitInt = _luminaireCount / 2;
            for (int i = 0; i < _ugrTableSize.CountOfDimensions; i++)
            {
                sumCrosswise = 0.0;
                sumEndwise = 0.0;
                // These are truncating casts. With Shr100 at height 2, the row {4, 8} gives intM1
                // = 2 column pairs (4 columns) and intM2 = 8 rows, so 32 positions. The
                // constructor's sizing keeps intM1 within limitInt and intM2 within
                // _luminaireCount.
                int intM1 = (int)(Dimensions[i, 0] * frac1);
                int intM2 = (int)(Dimensions[i, 1] * frac2);
                for (int j = 0; j < intM1; j++)
                {
                    for (int k = 0; k < intM2; k++)
                    {
                        int p1 = (int)(_luminaireCount * k + limitInt + j);
                        int p2 = (int)(_luminaireCount * k + (limitInt - 1.0 - j));

                        sumEndwise += _luminancesForEndwise[p2] + _luminancesForEndwise[p1];
                        sumCrosswise += _luminancesForCrosswise[p2] + _luminancesForCrosswise[p1];
                    }
                }

                if (!sumEndwise.IsZero())
                    sumEndwise = 8.0 * Math.Log10(sumEndwise * 0.25 / factor);
                if (!sumCrosswise.IsZero())
                    sumCrosswise = 8.0 * Math.Log10(sumCrosswise * 0.25 / factor);

                for (int k = 0; k < _ugrTableSize.CountOfReflections; k++)
                {
                    int index = i * _ugrTableSize.CountOfReflections + k;
                    _uncorrectedUgrValues[ViewDirection.Crosswise][index] = sumCrosswise;
                    _uncorrectedUgrValues[ViewDirection.Endwise][index] = sumEndwise;
                }
            }
        }

        /// <summary>
        /// Compares the table entry by entry with one standard table. The correction is the
        /// midpoint of the smallest and largest difference, and the error is half their spread.
        /// Differences from 1.2 to 2.0 give a correction of 1.6 and an error of 0.4, so after
        /// adding the correction every entry lies within 0.4 of the standard.
        /// </summary>
        void CalculateError(double[] table, int stdTableIndex, out double correctionFactor, out double error)
        {
            double minimum = double.PositiveInfinity;
            double maximum = double.NegativeInfinity;

            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 6; j++)
                {
                    int idx = i * 6 + j;
                    double diff = table[idx] - _standardTables[stdTableIndex, idx];
                    if (diff > maximum)
                    {
                        maximum = diff;
                    }
                    if (diff < minimum)
                    {
                        minimum = diff;
                    }
                }
            }
            correctionFactor = (minimum + maximum) / 2.0;
            error = Math.Abs((maximum - minimum) / 2.0);
        }

        /// <summary>
        /// Returns false at once when the table's own spread, floored, exceeds 14. Otherwise it
        /// tries each of the 15 standard tables and keeps the first with the smallest error,
        /// accepting the match only when that error is below 1.0. On false, the out values may
        /// still hold a candidate or the last loop index, so callers must check the result.
        /// </summary>
        bool GetStdTableIndexAndCorrectionAddend(double[] table, out int stdTableIdx, out double correctionSummand)
        {
            double maximum = double.NegativeInfinity;
            double minimum = double.PositiveInfinity;
            stdTableIdx = 0;
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 6; j++)
                {
                    stdTableIdx = j + i * 6;
                    if (table[stdTableIdx] > maximum)
                        maximum = table[stdTableIdx];
                    if (table[stdTableIdx] < minimum)
                        minimum = table[stdTableIdx];
                }
            }

            correctionSummand = 0.0;
            if (Math.Floor(Math.Abs(maximum - minimum)) > CountOfStdTables - 2)
                return false;

            double minimumError = double.PositiveInfinity;
            for (int j = 0; j < CountOfStdTables - 1; j++)
            {
                CalculateError(table, j, out double corrfact, out double error);
                if (error < minimumError)
                {
                    stdTableIdx = j;
                    correctionSummand = corrfact;
                    minimumError = error;
                }
            }
            return minimumError < 1.0;
        }

        /// <summary>
        /// Returns one term of the glare sum in the form L² · A / d² / p². Here L is the luminance
        /// at Std.ReferenceFlux, A is the projected area divided by 1,000,000, d² is the squared
        /// distance and p is the position index.
        /// </summary>
        double GetDirectLuminance(double planeAngle, double verticalAngle, double squaredDistance, double positionIndex)
        {
            var illuminance = _data.Calculations.GetLuminance(_leo, InterpolationType.Bicubic, planeAngle, verticalAngle, Std.ReferenceFlux);
            var area = _leo.GetProjectedArea(planeAngle, verticalAngle) / 1000000.0;
            return illuminance * illuminance * area / (squaredDistance * (positionIndex * positionIndex));
        }
    }
}
