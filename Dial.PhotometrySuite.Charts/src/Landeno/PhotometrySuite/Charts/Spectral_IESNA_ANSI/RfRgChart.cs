/*
 * Plots one (Rf, Rg) point in red over two filled grey polygons whose corners are fixed in data
 * coordinates. Create follows the same sequence as the other line-plot charts: size the plot area
 * around the legend height, build the plot, then draw the legend, axes, curves, points and frame.
 * The legend is left entirely to the line plot with a zero offset, and no background image is
 * placed under the plot area.
 */
using System;
using System.Collections.ObjectModel;
using Dial.PhotometrySuite.Core.DataInterface;
using Dial.PhotometrySuite.Core.Public;
using Dial.PhotometrySuite.Charts.Basics;
using Dial.PhotometrySuite.Charts.DataInterface;
using Dial.PhotometrySuite.Charts.Public;
using Dial.PhotometrySuite.Gfx.Factory;
using Dial.PhotometrySuite.Gfx.Interface;
using Dial.PhotometrySuite.Gfx.Interface.Base;

namespace Dial.PhotometrySuite.Charts.Spectral_IESNA_ANSI;

#region Public

#region Internal

internal class RfRgChart : PhotometryChart, IRfRgChart
{
    /// <summary>
    /// Plotted as the single marker point, with _rf as x and _rg as y.
    /// </summary>
    private readonly double _rf;
    private readonly double _rg;
    private readonly IRfRgChartSettings _settings;
    private LinePlotChart _linePlotChart = null!;

    public RfRgChart(IPhotometryData data, IRfRgChartSettings settings, double rf, double rg) : base(data, settings)
    {
        _rf = rf;
        _rg = rg;
        _settings = settings;
    }

    public override bool IsAvailable() => true;

    public override void ValidateAndThrow() { }

    public override IBitmapWrapper Create(GfxFormat gfxFormat)
    {
        base.Create(gfxFormat);

        InitializeCanvas();
        GetCoordinateSystem(GetLegendHeight());
        _linePlotChart = new LinePlotChart(this, CreatePlot(), _settings);
        DrawLegend();
        DrawCoordinateSystem();
        _linePlotChart.RenderCurves();
        _linePlotChart.RenderPoints();
        DrawFrame();
        return new BitmapWrapper(Canvas.Transform());
    }

    protected override void DrawLegend()
    {
        // A zero offset is passed because this chart draws no extra legend rows of its own.
        _linePlotChart.RenderLegend(0);
    }

    protected override int GetLegendHeight()
    {
        // One text line plus half a line spacing plus 3.32 frame distances. For example, 8 + 16 +
        // 3.32 * 5 = 40.6, which truncates to 40.
        return (int)(HalfLineSpacing + Canvas.PtToPx(_settings.FontSizeNormalInPt) + 3.32 * FrameDistance);
    }

    protected override void GetCoordinateSystem(int legendHeight)
    {
        var yTxtExtension = MeasureText(
            StdMeasureText,
            _settings.FontName,
            _settings.FontSizeNormalInPt,
            FontType.Proportional,
            FontWeight.Regular
        );
        var delta = new Point2D(Convert.ToInt32(yTxtExtension.Width), 0);
        var extension = new Size2D(CanvasWidth - delta.X, CanvasHeight - legendHeight);
        AoI = new AoI(extension, delta, _settings.FrameWidth, _settings.DrawFrame);
    }

    protected override void DrawCoordinateSystem()
    {
        // Only the axes are drawn here; unlike the colour vector chart, no image layer is added.
        _linePlotChart.RenderCoordinateSystem();
    }

    private LinePlot CreatePlot()
    {
        // Light grey and a darker grey fill the two regions.
        var innerColour = new DialColorWrapper(242, 242, 242);
        var outerColour = new DialColorWrapper(191, 191, 191);
        // Both polygons share the right edge at x = 100 and the middle vertex (100, 100). The
        // inner shape reaches x = 50 at y = 60 and y = 140.
        var inner = new ObservableCollection<LinePlotSample>
        {
            new(100, 60, innerColour, SampleVisualisation.None),
            new(50, 60, innerColour, SampleVisualisation.None),
            new(100, 100, innerColour, SampleVisualisation.None),
            new(50, 140, innerColour, SampleVisualisation.None),
            new(100, 140, innerColour, SampleVisualisation.None)
        };
        // The outer shape uses the same vertices but reaches only x = 60 at y = 60 and y = 140.
        var outer = new ObservableCollection<LinePlotSample>();
        outer.Add(new LinePlotSample(100, 60, outerColour, SampleVisualisation.None));
        outer.Add(new LinePlotSample(60, 60, outerColour, SampleVisualisation.None));
        outer.Add(new LinePlotSample(100, 100, outerColour, SampleVisualisation.None));
        outer.Add(new LinePlotSample(60, 140, outerColour, SampleVisualisation.None));
        outer.Add(new LinePlotSample(100, 140, outerColour, SampleVisualisation.None));
        var axis = new Axis(_settings.MinLimitAbcissa, _settings.MaxLimitAbcissa, _settings.StepCountAbcissa, _settings.TextForAbcissa, _settings.DigitsAbcissa);
        var plot = new LinePlot(new Axis(_settings.MinLimitMajorAxis, _settings.MaxLimitMajorAxis, _settings.StepCountMajorAxis,
            _settings.TextForMajorAxis, _settings.DigitsMajorAxis), axis);
        // A zero-width transparent stroke leaves only the fill visible.
        var innerCurveStyle = Gfx.StrokeAndFillStyle(0, DialColors.Transparent, innerColour);
        var curve = new Curve(inner, plot.MajorAxis, "1", innerCurveStyle, true);
        plot.AddNewCurve(curve);
        var outerCurveStyle = Gfx.StrokeAndFillStyle(0, DialColors.Transparent, outerColour);
        curve = new Curve(outer, plot.MajorAxis, "1", outerCurveStyle, true);
        plot.AddNewCurve(curve);
        // The red point sits at x = _rf, y = _rg, on top of the grey regions.
        plot.Points.Add(new LinePlotSample(_rf, _rg, DialColors.Red, SampleVisualisation.Point));
        return plot;
    }
}
#endregion
#endregion
