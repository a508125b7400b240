using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Dial.PhotometrySuite.Charts.DataInterface;
using Dial.PhotometrySuite.Core.DataInterface;
using SkiaSharp;

namespace Dial.PhotometrySuite.Charts;

/// <summary>
/// Calculates the different dimensions of a emergency spacing table.
/// </summary>
/// <seealso cref="Dial.PhotometrySuite.Charts.DataTableDimensionsCalculator" />
/// <seealso cref="Dial.PhotometrySuite.Charts.DataInterface.IEmergencySpacingTableDimensionsCalculator" />
internal class
    EmergencySpacingTableDimensionsCalculator : DataTableDimensionsCalculator, IEmergencySpacingTableDimensionsCalculator
{
    /// <summary>
    /// Gets the bounding box of a text.
    /// </summary>
    /// <param name="value">The text.</param>
    /// <param name="style">The style.</param>
    /// <returns>
    /// SKSize.
    /// </returns>
    public SKSize GetBoundingBox(string value, TextStyle style)
    {
        SKSize boundingBox = new SKSize(0, 0);
        // The empty size is passed in as the starting box for the measurement; the result replaces
        // it rather than being combined with a previous text.
        boundingBox = MeasureBoundingBox(value, boundingBox, style);
        return boundingBox;
    }

    /// <summary>
    /// Gets the largest bounding box of all table cell values. This is required to give each table cell the same size.
    /// </summary>
    /// <param name="value">The list of values.</param>
    /// <param name="style">The style.</param>
    /// <returns>
    /// SKSize.
    /// </returns>
    public SKSize GetLargestBoundingBox(List<double> value, TextStyle style)
    {
        SKSize largestBoundingBox = new SKSize(0, 0);

        // Every value is measured against the same zero-sized starting box, so each result depends
        // only on its own text. Formatting uses the current culture, so the decimal separator and
        // digits measured may differ between machines.
        List<SKSize> listBoundingBox = value
            .Select(word =>
                MeasureBoundingBox(word.ToString(CultureInfo.CurrentCulture), largestBoundingBox, style)).ToList();

        foreach (SKSize boundingBox in listBoundingBox)
        {
            // The largest box is chosen by area, not by width or height separately. A wide, short
            // cell can lose to a narrower, taller one, so the winner's width may not be the
            // widest.
            if (boundingBox.Width * boundingBox.Height > largestBoundingBox.Width * largestBoundingBox.Height)
            {
                largestBoundingBox = boundingBox;
            }
        }

        // An empty list leaves this as 0 x 0.
        return largestBoundingBox;
    }
}
