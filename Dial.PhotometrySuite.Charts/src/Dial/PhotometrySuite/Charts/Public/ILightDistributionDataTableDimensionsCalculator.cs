/*
 * Contract for filling in a light distribution data table's missing dimensions from its settings,
 * photometry data, value table and the C and G angle arrays.
 */
using Dial.PhotometrySuite.Charts.DataInterface;
using Dial.PhotometrySuite.Core.Public;
using Dial.PhotometrySuite.ErrorHandling;

namespace Dial.PhotometrySuite.Charts.Public
{
    public interface ILightDistributionDataTableDimensionsCalculator
    {
        public void CalculateMissingDimensions(ILightDistributionDataTableSettings settings, IPhotometryData photometryData, IValueTable valueTable, double[] cAngles, double[] gAngles);
    }
}
