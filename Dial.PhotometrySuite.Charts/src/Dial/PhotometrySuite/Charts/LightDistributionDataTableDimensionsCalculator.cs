/*
 * Fills in whichever of cell size and canvas size the caller left at zero for a light distribution
 * data table, with C angles as columns and G angles as rows. CalculateMissingDimensions stores the
 * value table and angle arrays in fields, fills in zero header and footer heights from measured
 * text, then takes one of three paths: fit cells into a given canvas, grow the canvas around given
 * cells, or derive both. Cell size comes from the largest measured box over the header and value
 * texts. When fitting into a fixed canvas, every TextStyle on the settings shrinks by 10% per step
 * until the grid fits or all sizes reach 1. All results are written back onto the settings object.
 */
using System.Globalization;
using System.Reflection;
using Dial.PhotometrySuite.Charts.DataInterface;
using Dial.PhotometrySuite.Charts.Public;
using Dial.PhotometrySuite.Core.DataInterface;
using Dial.PhotometrySuite.Core.Public;
using SkiaSharp;

namespace Dial.PhotometrySuite.Charts;

internal class LightDistributionDataTableDimensionsCalculator : DataTableDimensionsCalculator, ILightDistributionDataTableDimensionsCalculator
{
    #region Fields

    /// <summary>
    /// The angle arrays and value table from the last CalculateMissingDimensions call;
    /// GetLargestBoundingBox reads these fields rather than taking parameters, so they must be set
    /// before it runs.
    /// </summary>
    internal double[] _cAngles;

    internal double[] _gAngles;

    internal IValueTable _valueTable;

    #endregion

    #region Methods

    public void CalculateMissingDimensions(ILightDistributionDataTableSettings settings, IPhotometryData photometryData, IValueTable valueTable, double[] cAngles, double[] gAngles)
    {
        _valueTable = valueTable;
        _cAngles = cAngles;
        _gAngles = gAngles;
        // A zero header height means it was not given; the taller of the header and subheader text
        // is used.
        if (settings.HeaderHeight == 0)
        {
            var headerHeight = MeasureText(settings.TextForHeader, settings.HeaderSubHeaderAndFooter).Height;
            var subHeaderHeight = MeasureText(settings.TextForSubHeader, settings.HeaderSubHeaderAndFooter).Height;
            settings.HeaderHeight = Convert.ToInt32(headerHeight > subHeaderHeight ? headerHeight : subHeaderHeight);
        }
        if (settings.FooterHeight == 0)
        {
            settings.FooterHeight = Convert.ToInt32(MeasureText(settings.TextForFooter, settings.HeaderSubHeaderAndFooter).Height);
        }
        // A canvas with both sides set and a missing cell side fits cells into it; both cell sides
        // set and a missing canvas side sizes the canvas. Any other mix of missing values derives
        // both, overwriting partly given ones. If all four are set, only header and footer heights
        // can change.
        if (settings.Dimensions.Height != 0 && settings.Dimensions.Width != 0)
        {
            if (settings.CellWidth == 0 || settings.CellHeight == 0)
            {
                CalculateCellDimensions(settings, cAngles, gAngles);
                return;
            }
        }
        if (settings.CellWidth != 0 && settings.CellHeight != 0)
        {
            if (settings.Dimensions.Width == 0 || settings.Dimensions.Height == 0)
            {
                CalculateCanvasSize(settings, cAngles, gAngles);
                return;
            }
        }
        if (settings.CellWidth == 0 || settings.CellHeight == 0)
        {
            if (settings.Dimensions.Width == 0 || settings.Dimensions.Height == 0)
            {
                CalculateCellDimensionsAndCanvasSize(settings, cAngles, gAngles);
            }
        }
    }

    /// <summary>
    /// Shrinking fonts while fitting the height leaves the earlier width fit stale, so the loop
    /// repeats until a full pass leaves the font size unchanged. Only the first TextStyle property
    /// found by reflection is compared. The angle ranges, e.g. 345 for C angles 0..345, are passed
    /// on as the maximum angles.
    /// </summary>
    internal void CalculateCellDimensions(ILightDistributionDataTableSettings settings, double[] cAngles, double[] gAngles)
    {
        var cAngleRange = cAngles.Max() - cAngles.Min();
        var gAngleRange = gAngles.Max() - gAngles.Min();
        TextStyle textStyle;
        double fontSize;
        do
        {
            var textStyleProperty = settings.GetType().GetProperties().FirstOrDefault(x => x.PropertyType == typeof(TextStyle));
            textStyle = (TextStyle?)textStyleProperty?.GetValue(settings);
            fontSize = textStyle!.FontSize;
            var largestBoundingBox = GetLargestBoundingBox(settings);
            CalculateCellWidth(settings, cAngleRange, largestBoundingBox.Width);
            CalculateCellHeight(settings, gAngleRange, largestBoundingBox.Height);
            textStyle = (TextStyle?)textStyleProperty!.GetValue(settings);
        } while (!fontSize.Equals(textStyle!.FontSize));
    }

    /// <summary>
    /// The width is the larger of the grid width and the widest header, subheader or footer text
    /// plus 5 times ScaleFactor. The grid width has one extra column, so it is (CCount + 1) *
    /// CellWidth + 1. The height adds one extra row plus the header and footer heights.
    /// </summary>
    internal void CalculateCanvasSize(ILightDistributionDataTableSettings settings, double[] cAngles, double[] gAngles)
    {
        var headerWidth = MeasureText(settings.TextForHeader, settings.HeaderSubHeaderAndFooter).Width;
        var subHeaderWidth = MeasureText(settings.TextForSubHeader, settings.HeaderSubHeaderAndFooter).Width;
        var headerSubHeaderWidth = Convert.ToInt32(headerWidth > subHeaderWidth ? headerWidth : subHeaderWidth);
        var footerWidth = Convert.ToInt32(MeasureText(settings.TextForFooter, settings.HeaderSubHeaderAndFooter).Width);
        headerSubHeaderWidth = headerSubHeaderWidth > footerWidth ? headerSubHeaderWidth : footerWidth;
        headerSubHeaderWidth += Convert.ToInt32(5 * settings.ScaleFactor);
        // A zero increment becomes the largest absolute gap between neighbouring angles.
        if (settings.CIncrement.Equals(0))
        {
            for (var i = 0; i < cAngles.Length - 1; i++)
            {
                var difference = Math.Abs(cAngles[i + 1] - cAngles[i]);
                settings.CIncrement = difference > settings.CIncrement ? difference : settings.CIncrement;
            }
        }
        if (settings.CCount.Equals(0))
        {
            var cAngleRange = cAngles.Max() - cAngles.Min();
            // A range below 360 gets one more column. For C angles 0, 15, ..., 345 this gives (345
            // + 15) / 15 = 24 columns, while 0..360 gives 360 / 15 = 24 columns. A single angle
            // gives a range of 0 and one column.
            var addToCAngleRangeForDataColumn = cAngleRange < 360 ? 1 : 0;
            settings.CCount = cAngleRange.Equals(0) ? 1 : Convert.ToInt32(Math.Floor((cAngleRange + addToCAngleRangeForDataColumn * settings.CIncrement) / settings.CIncrement));
        }
        if (settings.GIncrement.Equals(0))
        {
            for (var i = 0; i < gAngles.Length - 1; i++)
            {
                var difference = Math.Abs(gAngles[i + 1] - gAngles[i]);
                settings.GIncrement = difference > settings.GIncrement ? difference : settings.GIncrement;
            }
        }
        if (settings.GCount.Equals(0))
        {
            var gAngleRange = gAngles.Max() - gAngles.Min();
            // Rows include both ends, e.g. G angles 0..90 in steps of 5 give 90 / 5 + 1 = 19 rows.
            settings.GCount = gAngleRange.Equals(0) ? 1 : Convert.ToInt32(Math.Floor((gAngles.Max() - gAngles.Min()) / settings.GIncrement) + 1);
        }
        var widthBasedOnAngles = (settings.CCount + 1) * settings.CellWidth + 1;
        widthBasedOnAngles = widthBasedOnAngles > headerSubHeaderWidth ? widthBasedOnAngles : headerSubHeaderWidth;
        var height = (settings.GCount + 1) * settings.CellHeight + settings.HeaderHeight + settings.FooterHeight;
        settings.Dimensions = new CanvasSize(widthBasedOnAngles, Convert.ToInt32(height));
    }

    internal void CalculateCellDimensionsAndCanvasSize(ILightDistributionDataTableSettings settings, double[] cAngles, double[] gAngles)
    {
        var largestBoundingBox = GetLargestBoundingBox(settings);
        // Each cell is the largest text box plus 10%, rounded half away from zero, e.g. a width of
        // 42.3 becomes 46.53 and then 47.
        settings.CellWidth = Convert.ToInt32(Math.Round(largestBoundingBox.Width + largestBoundingBox.Width * 0.1, MidpointRounding.AwayFromZero));
        settings.CellHeight = Convert.ToInt32(Math.Round(largestBoundingBox.Height + largestBoundingBox.Height * 0.1, MidpointRounding.AwayFromZero));
        CalculateCanvasSize(settings, cAngles, gAngles);
    }

    /// <summary>
    /// Measures the origin cell text, the C and G header texts, and every value. Values use only
    /// the EvenRows style, and numbers are formatted with the invariant culture.
    /// </summary>
    internal SKSize GetLargestBoundingBox(ILightDistributionDataTableSettings settings)
    {
        var largestBoundingBox = new SKSize(0, 0);
        if (!string.IsNullOrEmpty(settings.OriginCellContent))
        {
            largestBoundingBox = MeasureBoundingBox(settings.OriginCellContent, largestBoundingBox, settings.ColumnHeader);
        }
        foreach (var cAngle in _cAngles)
        {
            // C angles within 0.1 of 360 are skipped, along with their row header and value texts.
            if (Math.Abs(cAngle - 360) < 0.1) continue;
            largestBoundingBox = MeasureBoundingBox(settings.ColumnHeader.Prefix + cAngle.ToString(CultureInfo.InvariantCulture) + settings.ColumnHeader.Suffix, largestBoundingBox, settings.ColumnHeader);
            foreach (var gAngle in _gAngles)
            {
                largestBoundingBox = MeasureBoundingBox(settings.RowHeader.Prefix + gAngle.ToString(CultureInfo.InvariantCulture) + settings.RowHeader.Suffix, largestBoundingBox, settings.RowHeader);
                largestBoundingBox = MeasureBoundingBox(settings.EvenRows.Prefix + _valueTable.GetValueFromTable(gAngle, cAngle).ToString(CultureInfo.InvariantCulture) + settings.EvenRows.Suffix, largestBoundingBox, settings.EvenRows);
            }
        }
        return largestBoundingBox;
    }

    /// <summary>
    /// The first pass settles CCount and CIncrement from the unshrunk cell width. Later recursive
    /// passes find both set, so the column count stays fixed. If the leftover space is negative and
    /// a style can still shrink, all styles shrink and the width is measured again.
    /// </summary>
    internal void CalculateCellWidth(ILightDistributionDataTableSettings settings, double cAngleMax, float largestBoundingBoxWidth)
    {
        settings.CellWidth = Convert.ToInt32(Math.Round(largestBoundingBoxWidth, MidpointRounding.AwayFromZero));
        RecalculateCAngleResolution(settings, cAngleMax);
        var width = settings.Dimensions.Width - settings.CellWidth * settings.CCount - settings.CellWidth;
        if (width < 0 && !AreAllFontSizesAndFrameThicknessesOne(settings))
        {
            CalculateCellWidth(settings, cAngleMax, ReduceFontSizeAndFrameThickness(settings).Width);
        }
        else
        {
            // Leftover space is spread over the CCount + 1 columns with integer division, minus
            // one pixel each. Example: canvas 800, cell 50, 12 columns gives 150 / 13 - 1 = 10, so
            // the cell is 60 and the remainder is 800 - 780 = 20. If styles are already at 1, a
            // negative leftover is spread too, shrinking cells below the text size.
            settings.CellWidth += width / (settings.CCount + 1) - 1;
            settings.RemainderWidth = settings.Dimensions.Width - settings.CellWidth * (settings.CCount + 1);
        }
    }

    /// <summary>
    /// Both values zero: count how many columns fit besides the row header column, then derive the
    /// increment. Only a count given: derive the increment. Only an increment given: derive the
    /// count. Both set: nothing changes. Example: canvas 800 and cell 50 give floor(16 - 1) = 15
    /// columns; a range of 345 is below 360, so the increment is 345 / 14.
    /// </summary>
    internal void RecalculateCAngleResolution(ILightDistributionDataTableSettings settings, double cAngleMax)
    {
        var addToCAngleMaxForDataColumn = cAngleMax < 360 ? 1 : 0;
        if (settings.CCount.Equals(0))
        {
            if (settings.CIncrement.Equals(0))
            {
                settings.CCount = Convert.ToInt32(Math.Floor(((double)settings.Dimensions.Width / settings.CellWidth) - 1));
                settings.CIncrement = cAngleMax / (settings.CCount - addToCAngleMaxForDataColumn);
                return;
            }
        }
        if (!settings.CCount.Equals(0))
        {
            if (settings.CIncrement.Equals(0))
            {
                settings.CIncrement = cAngleMax / (settings.CCount - addToCAngleMaxForDataColumn);
                return;
            }
        }
        if (settings.CCount.Equals(0))
        {
            if (!settings.CIncrement.Equals(0))
            {
                settings.CCount = Convert.ToInt32(Math.Floor((cAngleMax / settings.CIncrement) + addToCAngleMaxForDataColumn));
            }
        }
    }

    /// <summary>
    /// Works like CalculateCellWidth, but the header and footer heights are also taken from the
    /// available height. On the final pass, the header and footer heights are measured again from
    /// their text, replacing any values the caller gave.
    /// </summary>
    internal void CalculateCellHeight(ILightDistributionDataTableSettings settings, double gAngleMax, float largestBoundingBoxHeight)
    {
        settings.CellHeight = Convert.ToInt32(Math.Round(largestBoundingBoxHeight, MidpointRounding.AwayFromZero));
        RecalculateGAngleResolution(settings, gAngleMax);
        var height = Convert.ToInt32(settings.Dimensions.Height - settings.CellHeight * settings.GCount - settings.CellHeight - settings.FooterHeight - settings.HeaderHeight);
        if (height < 0 && !AreAllFontSizesAndFrameThicknessesOne(settings))
        {
            CalculateCellHeight(settings, gAngleMax, ReduceFontSizeAndFrameThickness(settings).Height);
        }
        else
        {
            settings.CellHeight += height / (settings.GCount + 1) - 1;
            settings.RemainderHeight = settings.Dimensions.Height - settings.CellHeight * (settings.GCount + 1);
            CalculateHeaderHeight(settings);
            CalculateFooterHeight(settings);
        }
    }

    internal void RecalculateGAngleResolution(ILightDistributionDataTableSettings settings, double gAngleMax)
    {
        if (settings.GCount.Equals(0))
        {
            if (settings.GIncrement.Equals(0))
            {
                // One cell height is reserved for the column header row, and the division is
                // integer before the floor. Example: canvas 600 and cell 30 give 570 / 30 = 19
                // rows; a range of 90 then gives an increment of 90 / 18 = 5, since the rows
                // include both ends.
                settings.GCount = Convert.ToInt32(Math.Floor((double)((settings.Dimensions.Height - settings.CellHeight) / settings.CellHeight)));
                settings.GIncrement = (gAngleMax) / (settings.GCount - 1);
                return;
            }
        }
        if (!settings.GCount.Equals(0))
        {
            if (settings.GIncrement.Equals(0))
            {
                settings.GIncrement = (gAngleMax) / (settings.GCount - 1);
                return;
            }
        }
        if (settings.GCount.Equals(0))
        {
            if (!settings.GIncrement.Equals(0))
            {
                settings.GCount = Convert.ToInt32(Math.Floor(gAngleMax / settings.GIncrement) + 1);
            }
        }
    }

    /// <summary>
    /// Every TextStyle-typed property loses 10% of its font size and frame thickness, e.g. 12
    /// becomes 10.8 and then 9.72. Each value is written back with SetValue, and the largest box is
    /// measured again with the new sizes. A value at or below 1 is set to 1, so a size just above 1
    /// can drop below 1 once before being reset.
    /// </summary>
    internal SKSize ReduceFontSizeAndFrameThickness(ILightDistributionDataTableSettings settings)
    {
        foreach (var textStyleProperty in settings.GetType().GetProperties().Where(x => x.PropertyType == typeof(TextStyle)).ToArray())
        {
            var textStyle = (TextStyle)textStyleProperty.GetValue(settings)!;
            textStyle.FontSize = textStyle.FontSize <= 1 ? 1 : textStyle.FontSize - textStyle.FontSize * 0.1;
            textStyle.FrameThickness = textStyle.FrameThickness <= 1 ? 1 : textStyle.FrameThickness - textStyle.FrameThickness * 0.1;
            textStyleProperty.SetValue(settings, textStyle);
        }
        return GetLargestBoundingBox(settings);
    }

    /// <summary>
    /// Returns false as soon as any TextStyle has a font size or frame thickness above 1. This ends
    /// the shrink recursion in CalculateCellWidth and CalculateCellHeight.
    /// </summary>
    internal bool AreAllFontSizesAndFrameThicknessesOne(ILightDistributionDataTableSettings settings)
    {
        foreach (var textStyleProperty in settings.GetType().GetProperties().Where(x => x.PropertyType == typeof(TextStyle)).ToArray())
        {
            var textStyle = (TextStyle)textStyleProperty.GetValue(settings)!;
            if (textStyle.FontSize > 1 || textStyle.FrameThickness > 1)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Unlike the check in CalculateMissingDimensions, this always overwrites HeaderHeight with the
    /// taller of the measured header and subheader text.
    /// </summary>
    internal void CalculateHeaderHeight(ILightDistributionDataTableSettings settings)
    {
        var headerHeight = MeasureText(settings.TextForHeader, settings.HeaderSubHeaderAndFooter).Height;
        var subHeaderHeight = MeasureText(settings.TextForSubHeader, settings.HeaderSubHeaderAndFooter).Height;
        settings.HeaderHeight = Convert.ToInt32(headerHeight > subHeaderHeight ? headerHeight : subHeaderHeight);
    }

    /// <summary>
    /// Always overwrites FooterHeight with the measured footer text height.
    /// </summary>
    internal void CalculateFooterHeight(ILightDistributionDataTableSettings settings)
    {
        settings.FooterHeight = Convert.ToInt32(MeasureText(settings.TextForFooter, settings.HeaderSubHeaderAndFooter).Height);
    }
    #endregion
}
