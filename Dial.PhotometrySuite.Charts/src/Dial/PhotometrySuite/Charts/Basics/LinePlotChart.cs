/*
 * Renders a LinePlot into the chart's area of interest by adding graphics primitives to the chart
 * canvas: grid lines, axis captions and titles, curves as polylines or filled polygons, and
 * individually styled sample points. Curves and points share one mapping from data to pixels, X =
 * Origin.X + (x − abscissa MinLimit) × Width / Range and Y = Height − (y − major MinLimit) ×
 * Height / Range, so larger values plot higher. The constructor derives left, right, centred and
 * large centred text styles from the settings, and each Render method adds its primitives
 * independently.
 */
using System;
using System.Globalization;
using System.Linq;
using Dial.PhotometrySuite.Charts.DataInterface;
using Dial.PhotometrySuite.Gfx.Factory;
using Dial.PhotometrySuite.Gfx.Interface;
using Dial.PhotometrySuite.Core.DataInterface;
using SkiaSharp;

namespace Dial.PhotometrySuite.Charts.Basics;

internal class LinePlotChart
{
    private readonly IViewport _canvas;
    private readonly TextStyle _centerLegendHugeStyle;
    private readonly TextStyle _centerLegendStyle;
    private readonly Chart _chart;
    private readonly GfxFactory _gfx;
    private readonly TextStyle _leftLegendStyle;

    private readonly TextStyle _rightLegendStyle;
    private readonly ILinePlotSettings _settings;

    public LinePlotChart(Chart chart, LinePlot plot, ILinePlotSettings settings)
    {
        Plot = plot;
        Aoi = chart.AoI;
        _gfx = chart.Gfx;
        _chart = chart;
        _canvas = chart.Canvas;
        _settings = settings;
        _leftLegendStyle = new TextStyle
        {
            FontName = _settings.FontName,
            FontSize = _settings.FontSizeNormalInPt, Background = DialColors.Transparent, FontColor = DialColors.Black,
            FontWeight = FontWeight.Normal, TextAlignment = TextAlignment.Left, BoxOrigin = BoxOrigin.CenterLeft
        };
        // Each style is a copy, so each later edit changes only its own copy and the left style
        // is unaffected.
        _rightLegendStyle = new TextStyle(_leftLegendStyle);
        _rightLegendStyle.BoxOrigin = BoxOrigin.CenterRight;
        _rightLegendStyle.TextAlignment = TextAlignment.Right;
        _centerLegendStyle = new TextStyle(_leftLegendStyle);
        _centerLegendStyle.BoxOrigin = BoxOrigin.Middle;
        _centerLegendStyle.TextAlignment = TextAlignment.Center;
        // The title style copies the centred style and only enlarges the font.
        _centerLegendHugeStyle = new TextStyle(_centerLegendStyle);
        _centerLegendHugeStyle.FontSize = _settings.FontSizeHugeInPt;
    }

    public AoI Aoi { get; }
    public LinePlot Plot { get; }

    public void RenderCurves()
    {
        foreach (var curve in Plot.Curves)
        {
            double width = curve.Style.Width;
            // Polygons use the curve's fill colour; polylines get a transparent fill, so only the
            // stroke shows.
            IStrokeAndFillStyle blueFillStyle = _gfx.StrokeAndFillStyle(width, curve.Style.StrokeColor, curve.Style.FillColor);
            IStrokeAndFillStyle redFillStyle = _gfx.StrokeAndFillStyle(width, curve.Style.StrokeColor, DialColors.Transparent);
            if (curve.IsPolygon)
            {
                _canvas.Childrens.Add(_gfx.Polygon(GetPointsForCurve(curve),
                    blueFillStyle, null));
            }
            else
            {
                _canvas.Childrens.Add(_gfx.Polyline(GetPointsForCurve(curve),
                    redFillStyle, null));
            }
        }
    }

    public void RenderLegend(int reservedHeight)
    {
        int centerX = Aoi.Centre.X;
        // One normal-size line height in pixels serves both as the abscissa title's distance from
        // the bottom and as the X position of the vertical major-axis title.
        int centerY = _canvas.PtToPx(_settings.FontSizeNormalInPt);
        // For example, a 600 px view box, a 13 px line and 40 px reserved place the abscissa title
        // at 547.
        double scaledCenterY = _canvas.ViewBoxHeight - centerY - reservedHeight;

        RenderMajorAxisLegend(Plot.MajorAxis);
        RenderAbcissaLegend(Plot.Abcissa);
        _canvas.Childrens.Add(_gfx.Text(_settings.TextForAbcissa, centerX, scaledCenterY,
            Aoi.Extension.Width, _centerLegendHugeStyle, false, null));
        _canvas.Childrens.Add(_gfx.Text(_settings.TextForMajorAxis, centerY, Aoi.Centre.Y,
            Aoi.Extension.Height, _centerLegendHugeStyle, true, null));
    }

    public void RenderPoints()
    {
        // Uses the same scaling as GetPointsForCurve: with width 400, range 20 and MinLimit 0, x =
        // 5 maps to Origin.X plus 100.
        var scalePixelXPerUnitX = Aoi.Extension.Width / Plot.Abcissa.Range;
        var scalePixelYPerUnitY = Aoi.Extension.Height / Plot.MajorAxis.Range;

        foreach (var point in Plot.Points)
        {
            var analogX = Aoi.Origin.X + Convert.ToInt32((point.X - Plot.Abcissa.MinLimit) * scalePixelXPerUnitX);
            var analogY = Aoi.Extension.Height -
                          Convert.ToInt32((point.Y - Plot.MajorAxis.MinLimit) * scalePixelYPerUnitY);

            // The style is built for every point, including points later skipped as None.
            IStrokeAndFillStyle blackOutlineStyle = _gfx.StrokeAndFillStyle(_settings.SamplePenWidth, point.Colour, point.Colour);

            if (point.SampleVisualisation is SampleVisualisation.None)
            {
                continue;
            }

            // Circle draws radius 3, and BoFence draws a small cross with arms from −5 to +4. Any
            // other visualisation draws a horizontal and a vertical line that start 8 px from the
            // point and reach 8 px beyond the area's LeftCorner X and RightCorner Y.
            if (point.SampleVisualisation is SampleVisualisation.Circle)
            {
                _canvas.Childrens.Add(_gfx.Circle(analogX, analogY, 3, blackOutlineStyle, null));
            }
            else if (point.SampleVisualisation is SampleVisualisation.BoFence)
            {
                _canvas.Childrens.Add(_gfx.Line(analogX - 5, analogY, analogX + 4, analogY, blackOutlineStyle, null));
                _canvas.Childrens.Add(_gfx.Line(analogX, analogY - 5, analogX, analogY + 4, blackOutlineStyle, null));
            }
            else
            {
                _canvas.Childrens.Add(_gfx.Line(analogX + 8, analogY, Aoi.LeftCorner.X - 8, analogY, blackOutlineStyle, null));
                _canvas.Childrens.Add(_gfx.Line(analogX, analogY - 8, analogX, Aoi.RightCorner.Y + 8, blackOutlineStyle, null));
            }
        }
    }

    public void RenderCoordinateSystem()
    {
        IStrokeStyle dashedPen = _gfx.StrokeStyle(_settings.CoordSysWidth, _settings.CoordSysColor);
        // Each axis gets StepCount times Substeps gridlines: 5 steps of 2 substeps give 10
        // horizontal lines spaced Height / 10 apart.
        int gridY = Plot.MajorAxis.StepCount * Plot.MajorAxis.Substeps;
        double dY = Aoi.Extension.Height / (gridY * 1.0D);
        // Starting at 1 gives lines from dY through Height and none at Y 0; the vertical loop
        // below starts at 0 and so draws gridX + 1 lines.
        for (int j = 1; j <= gridY; j++)
        {
            int y = Convert.ToInt32(j * dY);
            _canvas.Childrens.Add(_gfx.Line(Aoi.LeftCorner.X, y, Aoi.RightCorner.X, y, dashedPen, null));
        }

        int gridX = Plot.Abcissa.StepCount * Plot.Abcissa.Substeps;
        double dX = Aoi.Extension.Width / (gridX * 1.0D);
        for (int i = 0; i <= gridX; i++)
        {
            //Draw grid lines
            int x = Convert.ToInt32(i * dX) + Aoi.LeftCorner.X;
            _canvas.Childrens.Add(_gfx.Line(x, Aoi.LeftCorner.Y, x, Aoi.RightCorner.Y, dashedPen, null));
        }
    }

    public Point2D[] GetPointsForCurve(Curve curve)
    {
        var scalePixelXPerUnitX = Aoi.Extension.Width / Plot.Abcissa.Range;
        var scalePixelYPerUnitY = Aoi.Extension.Height / Plot.MajorAxis.Range;

        // Maps each sample in its existing order; an empty Samples collection yields an empty
        // array.
        return curve.Samples
            .Select(s => new
            {
                s,
                pX = Aoi.Origin.X +
                     Convert.ToInt32((s.X - Plot.Abcissa.MinLimit) * scalePixelXPerUnitX)
            }).Select(a => new
            {
                a,
                pY = Aoi.Extension.Height -
                     Convert.ToInt32((a.s.Y - Plot.MajorAxis.MinLimit) * scalePixelYPerUnitY)
            })
            .Select(a => new Point2D(a.a.pX, a.pY))
            .ToArray();
    }

    private void RenderMajorAxisLegend(Axis majorAxis)
    {
        // Captions go at steps 1 through StepCount, so MinLimit itself gets no label here: with
        // MinLimit 0, Range 100 and 4 steps they read 25, 50, 75 and 100.
        double dY = Aoi.Extension.Height / (double)majorAxis.StepCount;
        double step = majorAxis.Range / majorAxis.StepCount;

        for (int i = 1; i <= majorAxis.StepCount; i++)
        {
            double y = Aoi.Extension.Height - (dY * i);

            // The top caption is placed half a line height from the top instead of at the computed
            // position.
            if (i == majorAxis.StepCount)
            {
                y = _canvas.PtToPx(_settings.FontSizeNormalInPt) / 2.0;
            }

            // The format string is built from Digits, so Digits 2 yields {0:F2}, and the invariant
            // culture keeps a decimal point.
            var caption =
                string.Format(CultureInfo.InvariantCulture, $"{{0:F{majorAxis.Digits}}}", majorAxis.MinLimit + (step * i));
            var box = _chart.MeasureText(caption, _settings.FontName, _settings.FontSizeNormalInPt,
                FontType.Normal, FontWeight.Normal);
            // The caption starts its own measured width left of the origin, so with the
            // left-aligned style its right end meets the axis.
            var x = Aoi.Origin.X - box.Width;
            _canvas.Childrens.Add(_gfx.Text(caption, x, y, box.Width, _leftLegendStyle, false, null));
        }
    }

    private void RenderAbcissaLegend(Axis abcissa)
    {
        // Spacing uses Plot.Abcissa; RenderLegend passes that same axis as the parameter.
        var dX = Aoi.Extension.Width / (double)Plot.Abcissa.StepCount;
        var dP = abcissa.Range / abcissa.StepCount;

        // StepCount + 1 captions include both limits. The first is left-aligned at its position,
        // the last is right-aligned to RightCorner.X, and the rest are centred.
        for (var i = 0; i < abcissa.StepCount + 1; i++)
        {
            var caption = string.Format(CultureInfo.InvariantCulture, $"{{0:F{abcissa.Digits}}}", abcissa.MinLimit + (dP * i));
            // Captions sit below the area by 1.5 times the chart's frame distance.
            var y = Aoi.Extension.Height + (1.5 * _chart.FrameDistance);
            var x = i * dX + Aoi.Origin.X;
            if (i == 0)
            {
                _canvas.Childrens.Add(_gfx.Text(caption, x, y, x, _leftLegendStyle, false, null));
            }
            else if (i == abcissa.StepCount)
            {
                _canvas.Childrens.Add(_gfx.Text(caption, Aoi.RightCorner.X, y, x, _rightLegendStyle, false,
                    null));
            }
            else
            {
                _canvas.Childrens.Add(_gfx.Text(caption, x, y, x, _centerLegendStyle, false, null));
            }
        }
    }
}
