/*
 * Measures text with SkiaSharp, apart from any canvas, to size data tables. MeasureBoundingBox
 * folds one measured string into a running maximum box, so callers can loop over all cell texts
 * and keep the widest width and the tallest height. MeasureText turns a text style into a paint
 * and typeface before measuring.
 */
using Dial.PhotometrySuite.Analytics;
using Dial.PhotometrySuite.Analytics.DataInterface;
using Dial.PhotometrySuite.Analytics.Public;
using Dial.PhotometrySuite.Charts.DataInterface;
using Dial.PhotometrySuite.Charts.DataTable.Factory;
using Dial.PhotometrySuite.Core.DataInterface;
using SkiaSharp;

namespace Dial.PhotometrySuite.Charts;

internal abstract class DataTableDimensionsCalculator
{
    private readonly SKFontStyleWidth _fontStyleWidth;

    protected DataTableDimensionsCalculator()
    {
        _fontStyleWidth = SKFontStyleWidth.Normal;
    }

    internal SKSize MeasureBoundingBox(string value, SKSize largestBoundingBox, TextStyle textStyle)
    {
        var size = MeasureText(value, textStyle);

        if (size.Height > largestBoundingBox.Height)
            largestBoundingBox.Height = size.Height;

        if (size.Width > largestBoundingBox.Width)
            largestBoundingBox.Width = size.Width;

        return largestBoundingBox;
    }

    internal SKSize MeasureText(string text, TextStyle textStyle)
    {
        // First determine the bold setting:
        SKFontStyleWeight fontWeight = textStyle.FontWeight == FontWeight.Normal
            ? SKFontStyleWeight.Normal
            : SKFontStyleWeight.Bold;

        // Now determine the italic setting:
        SKFontStyleSlant fontSlant = textStyle.FontType == FontType.Normal
            ? SKFontStyleSlant.Upright
            : SKFontStyleSlant.Italic;

        // Now create the fontStyle object:
        // SKFontStyleWidth is always Normal here.
        SKPaint p = new SKPaint{ TextSize = (float)textStyle.FontSize, Typeface = SKTypeface.FromFamilyName(textStyle.FontName, fontWeight, _fontStyleWidth, fontSlant)};

        // Width is the advance width returned by MeasureText, while height is twice the tight
        // glyph bounds height (bounds of 9 give 18), so a row sized from it is taller than the
        // glyphs themselves.
        SKRect textBounds = new SKRect();
        return new SKSize(p.MeasureText(text, ref textBounds), textBounds.Height * 2f);
    }
}
