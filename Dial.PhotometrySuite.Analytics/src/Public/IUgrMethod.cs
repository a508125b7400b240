/*
 * UGR tabulation contracts. An IUgrMethod exposes its input grids and produces an
 * IUgrTableResults, whose dictionaries are keyed by ViewDirection and hold the computed values,
 * variations, table indices and correction summands.
 */
using System.Collections.Generic;

namespace Dial.PhotometrySuite.Analytics.Public
{
    public interface IUgrMethod
    {
        int[,] Dimensions { get; }
        double[,] Reflections { get; }
        double[] DistanceFactor { get; }
        IUgrTableResults GetUgrTableResults();
    }

    public interface IUgrTableResults
    {
        double ReferenceFlux { get; }
        IDictionary<ViewDirection, double[]> UgrValues { get; }
        IDictionary<ViewDirection, double[]> Variations { get; }
        IDictionary<ViewDirection, int> StdTableIndicies { get; }
        IDictionary<ViewDirection, double> CorrectionSummands { get; }
        string GetStdTableValueAsString(ViewDirection direction);
        string GetCorrectionSummandAsString(ViewDirection direction);
        string GetCorrectionSummandsForVariationsAsString(ViewDirection direction, int idx);
        /// <summary>
        /// Returns a pair of values for the given spacing through out parameters instead of a
        /// single result.
        /// </summary>
        void GetCorrectionSummandsForVariations(ViewDirection direction, LuminaireDistance distance, out double leftValue, out double rightValue);
        /// <summary>
        /// Looks up one value from four enum coordinates: reflectance set, width, length and view
        /// direction.
        /// </summary>
        double GetUgrValue(Reflection reflections, RoomSizeX roomSizeX, RoomSizeY roomSizeY, ViewDirection viewDirection);
    }
}
