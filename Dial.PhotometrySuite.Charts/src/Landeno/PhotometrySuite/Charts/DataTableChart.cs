/*
 * Base for table-style charts. It keeps the photometry data for subclasses and passes the data's
 * message handler and the settings to the chart base. It also offers a helper that widens a
 * running text bounding box as each string is measured.
 */
using Dial.PhotometrySuite.Charts.DataInterface;
using Dial.PhotometrySuite.Charts.DataTable.Factory;
using Dial.PhotometrySuite.Charts.Public;
using Dial.PhotometrySuite.Core.DataInterface;
using Dial.PhotometrySuite.Core.Public;
using Dial.PhotometrySuite.Gfx.Factory;
using Dial.PhotometrySuite.Gfx.Interface;
using Dial.PhotometrySuite.Gfx.Xaml;
using SkiaSharp;

namespace Dial.PhotometrySuite.Charts;

internal abstract class DataTableChart : Chart, IDataTableChart
{
    protected DataTableChart(IPhotometryData data, ISettings settings) : base(data.MsgHandler, settings)
    {
        Data = data;
    }

    protected IPhotometryData Data { get; }

    /// <summary>
    /// Measures the text based on the specified text style.
    /// </summary>
    /// <remarks>https://devblogs.microsoft.com/ifdef-windows/font-measurement-a-necessary-nuance-on-different-platforms/</remarks>
    protected SKSize MeasureBoundingBox(string value, SKSize largestBoundingBox, TextStyle textStyle)
    {
        var size = MeasureText(value, textStyle.FontName, textStyle.FontSize, textStyle.FontType, textStyle.FontWeight);

        // SKSize is a struct, so the parameter is a copy that grows per axis and callers must use
        // the return value; for example, a box of 50×10 and text of 40×12 give 50×12.
        if (size.Height > largestBoundingBox.Height)
            largestBoundingBox.Height = size.Height;

        if (size.Width > largestBoundingBox.Width)
            largestBoundingBox.Width = size.Width;

        return largestBoundingBox;
    }

}
