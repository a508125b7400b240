/*
 * Draws a CIE x,y chromaticity chart with one shaded quadrangle per nominal colour temperature, in
 * a 7-step and a 4-step colour, plus a red blackbody curve and the supplied coordinates as cross
 * markers. Create sets the order: base setup, canvas, plot area sized after reserving legend
 * height, then the LinePlotChart built from CreatePlot, followed by legend, axes, curves, optional
 * midpoints and points, and frame. The _linePlotChart field is assigned only in Create and is read
 * by DrawLegend, DrawPlaneLegend and DrawMidPoint, so those must run after that assignment.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Dial.PhotometrySuite.Charts.Basics;
using Dial.PhotometrySuite.Charts.DataInterface;
using Dial.PhotometrySuite.Core.DataInterface;
using Dial.PhotometrySuite.Core.MathFunctions;
using Dial.PhotometrySuite.Core.Public;
using Dial.PhotometrySuite.Gfx.Factory;
using Dial.PhotometrySuite.Gfx.Interface;
using Dial.PhotometrySuite.Gfx.Interface.Base;
using Bitmap = SkiaSharp.SKBitmap;

namespace Dial.PhotometrySuite.Charts.Spectral_IESNA_ANSI;

internal class AnsiBinningChart(
    IPhotometryData data,
    IList<CieXYZ> coordinates,
    IAnsiBinningChartSettings settings)
    : PhotometryChart(data, settings), Public.IAnsiBinningChart
{
    /// <summary>
    /// Only the X and Y of each entry are used; they become cross markers in the plot's point list.
    /// </summary>
    private readonly IList<CieXYZ> _coordinates = coordinates;
    /// <summary>
    /// Left-center origin puts each legend text just right of its line sample, vertically centred
    /// on it.
    /// </summary>
    private readonly TextStyle _legendTextStyle = new()
    {
        FontName = settings.FontName,
        FontSize = settings.FontSizeNormalInPt,
        Background = DialColors.Transparent,
        FontColor = DialColors.Black,
        FontWeight = FontWeight.Normal,
        BoxOrigin = BoxOrigin.LeftCenter,
        TextAlignment = TextAlignment.Start
    };
    private readonly IAnsiBinningChartSettings _settings = settings;
    /// <summary>
    /// Null until Create builds it from CreatePlot.
    /// </summary>
    private LinePlotChart _linePlotChart;

    public override bool IsAvailable()
    {
        return true;
    }

    public override void ValidateAndThrow()
    {
    }

    public override IBitmapWrapper Create(GfxFormat gfxFormat)
    {
        base.Create(gfxFormat);

        InitializeCanvas();

        GetCoordinateSystem(GetLegendHeight());

        // Must follow GetCoordinateSystem, and must precede DrawLegend, which reads this field's
        // Aoi for its left edge.
        _linePlotChart = new LinePlotChart(this, CreatePlot(), _settings);

        DrawLegend();

        DrawCoordinateSystem();

        _linePlotChart.RenderCurves();

        if (_settings.ShowMidPoints)
        {
            DrawMidPoints();
        }

        // The measured coordinates sit in plot.Points, apart from the curves, so they are drawn
        // only when this flag is set.
        if (_settings.HighlightCoords)
        {
            _linePlotChart.RenderPoints();
        }

        DrawFrame();

        return new BitmapWrapper(Canvas.Transform());
    }

    protected sealed override void DrawLegend()
    {
        // Fills the strip from the plot area's bottom edge to the canvas bottom, the height
        // reserved by GetLegendHeight.
        Canvas.Childrens.Add(Gfx.Rectangle(0, AoI.Extension.Height, AoI.Extension.Width,
            CanvasHeight - AoI.Extension.Height, BackgroundBrush));

        // Three normal-size text lines minus one FrameDistance, e.g. 13 px per line and
        // FrameDistance 5 give 3*13-5 = 34, so the legend starts 34 px above the canvas bottom.
        var legendHeight = 3 * Canvas.PtToPx(_settings.FontSizeNormalInPt) - FrameDistance;
        var offset = new Point2D(_linePlotChart.Aoi.LeftCorner.X, CanvasHeight - legendHeight);
        DrawPlaneLegend(offset);

        if (_settings.ShowLegend)
        {
            // The curve legend gets the same height so it lines up with the two plane-legend rows.
            _linePlotChart.RenderLegend(legendHeight);
        }
    }

    protected sealed override int GetLegendHeight()
    {
        // Base space for the two plane-legend rows; e.g. HalfLineSpacing 6, a 13 px line and
        // FrameDistance 5 give 6+13+20 = 39.
        var legendHeight = Convert.ToInt32(HalfLineSpacing + Canvas.PtToPx(_settings.FontSizeNormalInPt) + 4 * FrameDistance);

        if (!_settings.ShowLegend)
        {
            return legendHeight;
        }

        // With the curve legend shown, two more lines and a gap are added, e.g. 39+26+5 = 70, then
        // 75 after the final FrameDistance.
        legendHeight += 2 * Canvas.PtToPx(_settings.FontSizeNormalInPt) + FrameDistance;
        return legendHeight + FrameDistance;
    }

    protected sealed override void GetCoordinateSystem(int legendHeight)
    {
        // The width of the standard sample text sets the left margin for the vertical axis labels;
        // the top is 0, so the plot starts at the canvas top.
        var ySize = MeasureText(StdMeasureText, _settings.FontName, _settings.FontSizeNormalInPt);
        var origin = new Point2D(Convert.ToInt32(ySize.Width), 0);
        // The plot area takes the remaining width and everything above the reserved legend strip.
        var extension = new Size2D(CanvasWidth - origin.X, CanvasHeight - legendHeight);

        AoI = new AoI(extension, origin, _settings.FrameWidth, _settings.DrawFrame);
    }

    protected sealed override void DrawCoordinateSystem()
    {
        _linePlotChart.RenderCoordinateSystem();
    }

    #region **************************************************** Private members ***************************************************

    /// <summary>
    /// Draws two rows, each a short line in the step colour followed by its label; the second row
    /// restarts at the plot's left corner.
    /// </summary>
    private void DrawPlaneLegend(Point2D p)
    {
        // The line sample is 5% of the plot width, e.g. 30 px for a 600 px area.
        var legendWidth = (int)(AoI.Extension.Width * 0.05);
        var textWidth = Canvas.PtToPx(_settings.FontSizeNormalInPt) * 8;
        IStrokeStyle step7 = Gfx.StrokeStyle(1, _settings.Step7StrokeColour);
        IStrokeStyle step4 = Gfx.StrokeStyle(1, _settings.Step4StrokeColour);

        // 7-step
        Canvas.Childrens.Add(Gfx.Line(p.X, p.Y, p.X + legendWidth, p.Y, step7));
        // The text starts after the sample plus a FrameDistance gap, on the same Y as the line.
        p.X += legendWidth + FrameDistance;
        Canvas.Childrens.Add(Gfx.Text(_settings.Step7LegendText, p.X, p.Y, textWidth, _legendTextStyle));

        // 4-step
        p.X = _linePlotChart.Aoi.LeftCorner.X;
        // The second row is one text line plus half a line spacing below the first.
        p.Y += HalfLineSpacing + Canvas.PtToPx(_settings.FontSizeNormalInPt);
        Canvas.Childrens.Add(Gfx.Line(p.X, p.Y, p.X + legendWidth, p.Y, step4));
        p.X += legendWidth + FrameDistance;
        Canvas.Childrens.Add(Gfx.Text(_settings.Step4LegendText, p.X, p.Y, textWidth, _legendTextStyle));
    }

    private LinePlot CreatePlot()
    {
        // The abscissa carries chromaticity x and the major axis y, matching how samples and
        // DrawMidPoint use X and Y.
        var abcissa = new Axis(_settings.MinLimitAbcissa, _settings.MaxLimitAbcissa, _settings.StepCountAbcissa,
            _settings.SubStepCountAbcissa, _settings.TextForAbcissa, _settings.DigitsAbcissa);
        var majorAxis = new Axis(_settings.MinLimitMajorAxis, _settings.MaxLimitMajorAxis, _settings.StepCountMajorAxis,
            _settings.SubStepCountMajorAxis, _settings.TextForMajorAxis, _settings.DigitsMajorAxis);
        var plot = new LinePlot(majorAxis, abcissa);

        // Ten 7-step quadrangles are added first, then ten 4-step ones; every curve of a group
        // shares that group's stroke colour.
        plot.AddNewCurve(GetCurveForTemperatureSpace(plot, AnsiStandards.C78_2200K_7StepSDCM, "2200 K 7-Step SDCM",
            _settings.Step7StrokeColour));
        plot.AddNewCurve(GetCurveForTemperatureSpace(plot, AnsiStandards.C78_2500K_7StepSDCM, "2500 K 7-Step SDCM",
            _settings.Step7StrokeColour));
        plot.AddNewCurve(GetCurveForTemperatureSpace(plot, AnsiStandards.C78_2700K_7StepSDCM, "2700 K 7-Step SDCM",
            _settings.Step7StrokeColour));
        plot.AddNewCurve(GetCurveForTemperatureSpace(plot, AnsiStandards.C78_3000K_7StepSDCM, "3000 K 7-Step SDCM",
            _settings.Step7StrokeColour));
        plot.AddNewCurve(GetCurveForTemperatureSpace(plot, AnsiStandards.C78_3500K_7StepSDCM, "3500 K 7-Step SDCM",
            _settings.Step7StrokeColour));
        plot.AddNewCurve(GetCurveForTemperatureSpace(plot, AnsiStandards.C78_4000K_7StepSDCM, "4000 K 7-Step SDCM",
            _settings.Step7StrokeColour));
        plot.AddNewCurve(GetCurveForTemperatureSpace(plot, AnsiStandards.C78_4500K_7StepSDCM, "4500 K 7-Step SDCM",
            _settings.Step7StrokeColour));
        plot.AddNewCurve(GetCurveForTemperatureSpace(plot, AnsiStandards.C78_5000K_7StepSDCM, "5000 K 7-Step SDCM",
            _settings.Step7StrokeColour));
        plot.AddNewCurve(GetCurveForTemperatureSpace(plot, AnsiStandards.C78_5700K_7StepSDCM, "5700 K 7-Step SDCM",
            _settings.Step7StrokeColour));
        plot.AddNewCurve(GetCurveForTemperatureSpace(plot, AnsiStandards.C78_6500K_7StepSDCM, "6500 K 7-Step SDCM",
            _settings.Step7StrokeColour));
        plot.AddNewCurve(GetCurveForTemperatureSpace(plot, AnsiStandards.C78_2200K_4StepSDCM, "2200 K 4-Step SDCM",
            _settings.Step4StrokeColour));
        plot.AddNewCurve(GetCurveForTemperatureSpace(plot, AnsiStandards.C78_2500K_4StepSDCM, "2500 K 4-Step SDCM",
            _settings.Step4StrokeColour));
        plot.AddNewCurve(GetCurveForTemperatureSpace(plot, AnsiStandards.C78_2700K_4StepSDCM, "2700 K 4-Step SDCM",
            _settings.Step4StrokeColour));
        plot.AddNewCurve(GetCurveForTemperatureSpace(plot, AnsiStandards.C78_3000K_4StepSDCM, "3000 K 4-Step SDCM",
            _settings.Step4StrokeColour));
        plot.AddNewCurve(GetCurveForTemperatureSpace(plot, AnsiStandards.C78_3500K_4StepSDCM, "3500 K 4-Step SDCM",
            _settings.Step4StrokeColour));
        plot.AddNewCurve(GetCurveForTemperatureSpace(plot, AnsiStandards.C78_4000K_4StepSDCM, "4000 K 4-Step SDCM",
            _settings.Step4StrokeColour));
        plot.AddNewCurve(GetCurveForTemperatureSpace(plot, AnsiStandards.C78_4500K_4StepSDCM, "4500 K 4-Step SDCM",
            _settings.Step4StrokeColour));
        plot.AddNewCurve(GetCurveForTemperatureSpace(plot, AnsiStandards.C78_5000K_4StepSDCM, "5000 K 4-Step SDCM",
            _settings.Step4StrokeColour));
        plot.AddNewCurve(GetCurveForTemperatureSpace(plot, AnsiStandards.C78_5700K_4StepSDCM, "5700 K 4-Step SDCM",
            _settings.Step4StrokeColour));
        plot.AddNewCurve(GetCurveForTemperatureSpace(plot, AnsiStandards.C78_6500K_4StepSDCM, "6500 K 4-Step SDCM",
            _settings.Step4StrokeColour));

        // Keeps blackbody points with 0.24 < x <= 0.55 and y >= 0.28, then sorts by x so the
        // polyline runs left to right.
        var bb = CieStandards.BlackBody.Where(v => v.X > 0.2400 && v.X <= 0.5500 && v.Y >= 0.2800).OrderBy(v => v.X);
        var points = new ObservableCollection<LinePlotSample>();

        foreach (var v in bb)
        {
            points.Add(new LinePlotSample(v.X, v.Y, DialColors.Red, SampleVisualisation.None));
        }

        var col = DialColors.Red;
        // The curve is drawn at twice the coordinate-system line width with no fill.
        var s = Gfx.StrokeAndFillStyle(Settings.CoordSysWidth * 2, col, DialColors.Transparent);
        var bbCurve = new Curve(points, plot.MajorAxis, "Plank", s);
        plot.AddNewCurve(bbCurve);

        // Measured coordinates go into the plot's point list, not a curve, so they are not joined
        // by lines.
        foreach (var v in _coordinates)
        {
            plot.Points.Add(new LinePlotSample(v.X, v.Y, DialColors.Black, SampleVisualisation.CrossMarker));
        }

        return plot;
    }

    /// <summary>
    /// Expects at least six entries in space: indices 1 to 4 are the corners, index 5 gives the
    /// fill colour, and index 0 is the centre used by DrawMidPoints.
    /// </summary>
    private Curve GetCurveForTemperatureSpace(LinePlot plot, CieXYZ[] space, string description,
        DialColorWrapper strokeColour)
    {
        var points = new ObservableCollection<LinePlotSample>();
        points.Add(new LinePlotSample(space[1].X, space[1].Y, strokeColour, SampleVisualisation.None));
        points.Add(new LinePlotSample(space[2].X, space[2].Y, strokeColour, SampleVisualisation.None));
        points.Add(new LinePlotSample(space[3].X, space[3].Y, strokeColour, SampleVisualisation.None));
        points.Add(new LinePlotSample(space[4].X, space[4].Y, strokeColour, SampleVisualisation.None));
        // Repeating corner 1 closes the quadrangle outline.
        points.Add(new LinePlotSample(space[1].X, space[1].Y, strokeColour, SampleVisualisation.None));
        // Each quadrangle is filled with the colour converted from its space[5] chromaticity, so
        // the shading follows its colour temperature.
        var fillColour = new DialColorWrapper((uint)Data.Cie15SpectralCalculations.GetRgbColorFromCie(space[5], true));
        IStrokeAndFillStyle s = Gfx.StrokeAndFillStyle(Settings.CoordSysWidth, strokeColour, fillColour);

        return new Curve(points, plot.MajorAxis, description, s, true);
    }

    private void DrawMidPoints()
    {
        // One stroke style, in frame colour, serves all crosshairs.
        IStrokeStyle s = Gfx.StrokeStyle(_settings.CoordSysWidth, _settings.FrameColor);
        DrawMidPoint(AnsiStandards.C78_2200K_7StepSDCM[0], s, "2200 K", BoxOrigin.LeftCenter);
        DrawMidPoint(AnsiStandards.C78_2500K_7StepSDCM[0], s, "2500 K", BoxOrigin.LeftCenter);
        DrawMidPoint(AnsiStandards.C78_2700K_7StepSDCM[0], s, "2700 K", BoxOrigin.LeftCenter);
        // From 3000 K onward the labels use a below-center origin instead of the left-center
        // origin of the three warmest points.
        DrawMidPoint(AnsiStandards.C78_3000K_7StepSDCM[0], s, "3000 K", BoxOrigin.LeftCenterBelow);
        DrawMidPoint(AnsiStandards.C78_3500K_7StepSDCM[0], s, "3500 K", BoxOrigin.LeftCenterBelow);
        DrawMidPoint(AnsiStandards.C78_4000K_7StepSDCM[0], s, "4000 K", BoxOrigin.LeftCenterBelow);
        DrawMidPoint(AnsiStandards.C78_4500K_7StepSDCM[0], s, "4500 K", BoxOrigin.LeftCenterBelow);
        DrawMidPoint(AnsiStandards.C78_5000K_7StepSDCM[0], s, "5000 K", BoxOrigin.LeftCenterBelow);
        DrawMidPoint(AnsiStandards.C78_5700K_7StepSDCM[0], s, "5700 K", BoxOrigin.LeftCenterBelow);
        DrawMidPoint(AnsiStandards.C78_6500K_7StepSDCM[0], s, "6500 K", BoxOrigin.LeftCenterBelow);
    }

    /// <summary>
    /// Draws a 10 px crosshair at the point's chromaticity with the label x above it.
    /// </summary>
    private void DrawMidPoint(CieXYZ coords, IStrokeStyle strokeStyle, string x, BoxOrigin origin)
    {
        var textStyle = new TextStyle
        {
            FontSize = _settings.FontSizeSmallInPt,
            FontName = _settings.FontName,
            Background = DialColors.Transparent,
            FontColor = DialColors.Black,
            FontWeight = FontWeight.Small,
            TextAlignment = TextAlignment.Middle,
            BoxOrigin = origin
        };

        // Pixels per chromaticity unit, e.g. a 600 px wide area over an abscissa range of 0.3
        // gives 2000 px per unit.
        var ctX = AoI.Extension.Width / _linePlotChart.Plot.Abcissa.Range;
        var ctY = AoI.Extension.Height / _linePlotChart.Plot.MajorAxis.Range;

        // E.g. x = 0.40 with MinLimit 0.25 and origin X 40 gives (0.15)*2000+40 = 340 px.
        var coordX = (coords.X - _linePlotChart.Plot.Abcissa.MinLimit) * ctX + AoI.Origin.X;
        // Y is flipped because chart values rise upward while pixels grow downward; no origin Y is
        // added since GetCoordinateSystem sets it to 0.
        var coordY = AoI.Extension.Height - (coords.Y - _linePlotChart.Plot.MajorAxis.MinLimit) * ctY;

        // Rounds to whole pixels so both crosshair strokes meet on the same pixel grid.
        coordX = Convert.ToInt32(coordX);
        coordY = Convert.ToInt32(coordY);
        Canvas.Childrens.Add(Gfx.Line(coordX - 5, coordY, coordX + 5, coordY, strokeStyle));
        Canvas.Childrens.Add(Gfx.Line(coordX, coordY - 5, coordX, coordY + 5, strokeStyle));

        // The label width is measured at normal font size and passed as the text box width.
        var textSize = MeasureText(x, _settings.FontName, _settings.FontSizeNormalInPt);
        // The label sits an eighth of the view box height above the crosshair centre.
        Canvas.Childrens.Add(Gfx.Text(x, coordX, coordY - Canvas.ViewBoxHeight / 8.0, textSize.Width, textStyle));
    }

    #endregion
}
