/*
 * Holds the outputs of a UGR table computation for each viewing direction and formats them as
 * text. UgrCalculation fills the arrays and dictionaries created here. The getters read them by
 * flat index, and the string helpers render the stored numbers with one decimal and
 * culture-invariant formatting.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Dial.PhotometrySuite.Analytics.Public;
using Dial.PhotometrySuite.Core.MathFunctions;

namespace Dial.PhotometrySuite.Analytics.CIE.GlareRating
{
    class UgrTableResults : IUgrTableResults
    {
        readonly UgrTableSize _ugrTableSize;

        public UgrTableResults(double referenceFlux)
        {
            // ReferenceFlux is the flux the rating is scaled to; the calculation divides it by
            // Std.ReferenceFlux.
            ReferenceFlux = referenceFlux;

            // Six slots per direction hold a max and a min figure for each of three luminaire
            // distances, read in pairs by the methods below.
            Variations = new Dictionary<ViewDirection, double[]>
            {
                { ViewDirection.Crosswise, new double[6] },
                { ViewDirection.Endwise, new double[6] }
            };

            // An index of -1 marks a direction for which no standard table matched.
            StdTableIndicies = new Dictionary<ViewDirection, int>
            {
                { ViewDirection.Crosswise, 0 },
                { ViewDirection.Endwise, 0 },
            };

            CorrectionSummands = new Dictionary<ViewDirection, double>
            {
                { ViewDirection.Crosswise, 0.0 },
                { ViewDirection.Endwise, 0.0 },
            };

            UgrValues = new Dictionary<ViewDirection, double[]>
            {
                { ViewDirection.Crosswise, new double[_ugrTableSize.CountOfUgrEntries] },
                { ViewDirection.Endwise, new double[_ugrTableSize.CountOfUgrEntries] }
            };
        }

        public double ReferenceFlux { get; }
        public IDictionary<ViewDirection, double[]> UgrValues { get; }
        public IDictionary<ViewDirection, double[]> Variations { get; }
        public IDictionary<ViewDirection, int> StdTableIndicies { get; }
        public IDictionary<ViewDirection, double> CorrectionSummands { get; }

        public string GetStdTableValueAsString(ViewDirection direction)
        {
            int idx = StdTableIndicies[direction];
            // Index 3 prints as BK03, and -1 prints as dashes.
            return idx != -1 ? $"BK{idx:00}" : "----";
        }

        public string GetCorrectionSummandAsString(ViewDirection direction)
        {
            var value = CorrectionSummands[direction];
            // A summand that is zero by IsZero prints as dashes, the same as the no-match case,
            // whose summand is stored as 0.
            return value.IsZero() ? "----" : string.Format(CultureInfo.InvariantCulture, "{0:F1}", value);
        }

        public string GetCorrectionSummandsForVariationsAsString(ViewDirection direction, int idx)
        {
            var correctionValue1 = Variations[direction][idx * 2];
            var correctionValue2 = Variations[direction][idx * 2 + 1];

            bool isValue1Positive = correctionValue1 > 0.0;
            bool isValue2Positive = correctionValue2 > 0.0;

            // Only values above zero get an explicit plus sign, so 1.23 and -0.87 print as +1.2 /
            // -0.9.
            var value1Str = string.Format(CultureInfo.InvariantCulture, isValue1Positive ? "+{0:F1}" : "{0:F1}", correctionValue1);
            var value2Str = string.Format(CultureInfo.InvariantCulture, isValue2Positive ? "+{0:F1}" : "{0:F1}", correctionValue2);

            return $"{value1Str} / {value2Str}";
        }

        public double GetUgrValue(Reflection reflections, RoomSizeX roomSizeX, RoomSizeY roomSizeY, ViewDirection viewDirection)
        {
            int idx1 = (int)reflections;
            int idx2 = (int)roomSizeY;
            int idx3 = (int)roomSizeX;
            // The flat offset is (idx3 + idx2) * CountOfReflections + idx1, so idx3 + idx2 selects
            // a room-size row. From idx3 = 12 on, idx2 is shifted down by 2, and idx3 = 16 with
            // idx2 = 4 reaches row 18. Combinations below that shift, or past 4 at 16, are
            // refused.
            if ((idx3 >= 12 && idx2 < 2) || (idx3 == 16 && idx2 > 4))
                throw new ArgumentOutOfRangeException();

            if (idx3 >= 12)
                idx2 -= 2;

            return UgrValues[viewDirection][idx3 * _ugrTableSize.CountOfReflections + idx2 * _ugrTableSize.CountOfReflections + idx1];
        }

        public void GetCorrectionSummandsForVariations(ViewDirection direction, LuminaireDistance distance, out double leftValue, out double rightValue)
        {
            // Each distance reads its pair at 2 * distance and 2 * distance + 1, matching how
            // CalculateStandardVariations writes them.
            leftValue = Variations[direction][(int)distance * 2];
            rightValue = Variations[direction][(int)distance * 2 + 1];
        }
    }
}
