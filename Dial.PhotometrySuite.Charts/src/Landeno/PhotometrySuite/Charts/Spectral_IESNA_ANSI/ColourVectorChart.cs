/*
 * Draws a chart that compares test and reference colour data from Data.Tm30SpectralCalculations.
 * The settings pick one of three styles: normalized gamut polygons scaled by 25 and joined by
 * connector lines, absolute gamut polygons, or scattered coordinate points. Create runs a fixed
 * sequence: set up the canvas, size the plot area (AoI) around the legend height, build the
 * LinePlot, then draw the legend, coordinate system, curves, points and frame. Finally it
 * transforms the canvas into a bitmap. _linePlotChart is assigned inside Create, so DrawLegend and
 * DrawCoordinateSystem only work after that assignment.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Dial.PhotometrySuite.Core.DataInterface;
using Dial.PhotometrySuite.Core.Public;
using Dial.PhotometrySuite.Charts.Basics;
using Dial.PhotometrySuite.Charts.DataInterface;
using Dial.PhotometrySuite.Charts.Public;
using Dial.PhotometrySuite.Charts.Spectral_CIE;
using Dial.PhotometrySuite.Gfx.Factory;
using Dial.PhotometrySuite.Gfx.Interface;
using Dial.PhotometrySuite.Gfx.Interface.Base;
using SkiaSharp;

namespace Dial.PhotometrySuite.Charts.Spectral_IESNA_ANSI;

#region Public

#region Internal


internal class ColourVectorChart : PhotometryChart, IColourVectorChart
{
    /// <summary>
    /// Built once in the constructor and shared by both legend labels. Each label is anchored at
    /// its left-top corner.
    /// </summary>
    private readonly TextStyle _legendTextStyle;
    private readonly IColourVectorChartSettings _settings;
    /// <summary>
    /// Stays unset until Create builds it from CreatePlot. Any override that touches it depends on
    /// Create's call order.
    /// </summary>
    private LinePlotChart _linePlotChart = null!;

    public ColourVectorChart(IPhotometryData data, IColourVectorChartSettings settings) : base(data, settings)
    {
        _settings = settings;

        _legendTextStyle = new TextStyle
        {
            FontName = _settings.FontName,
            FontSize = _settings.FontSizeNormalInPt,
            Background = StdTransparent,
            FontColor = StdFontColor,
            FontWeight = FontWeight.Regular,
            BoxOrigin = BoxOrigin.LeftTop,
            TextAlignment = TextAlignment.Left,
        };
    }

    /// <summary>
    /// Always reports available and performs no validation, so Create runs with whatever gamut or
    /// coordinate data is present.
    /// </summary>
    public override bool IsAvailable() => true;

    public override void ValidateAndThrow() { }

    public override IBitmapWrapper Create(GfxFormat gfxFormat)
    {
        base.Create(gfxFormat);

        InitializeCanvas();
        // The legend height is computed first so that the plot area leaves that much room at the
        // bottom of the canvas.
        GetCoordinateSystem(GetLegendHeight());
        _linePlotChart = new LinePlotChart(this, CreatePlot(), _settings);
        // Must follow the assignment above, because DrawLegend reads _linePlotChart.Aoi for its
        // left edge.
        DrawLegend();
        DrawCoordinateSystem();
        _linePlotChart.RenderCurves();
        _linePlotChart.RenderPoints();
        DrawFrame();
        return new BitmapWrapper(Canvas.Transform());
    }

    protected override void DrawLegend()
    {
        // Paints the strip from the bottom of the plot area to the canvas bottom with the
        // background brush, so the legend sits on a clean band.
        Canvas.Childrens.Add(Gfx.Rectangle(0, AoI.Extension.Height, AoI.Extension.Width,
            CanvasHeight - AoI.Extension.Height, BackgroundBrush));
        // The legend starts three text lines minus one FrameDistance above the canvas bottom. For
        // example, with a font of 16 px and a FrameDistance of 5, height is 43 and the first row
        // is at CanvasHeight - 43.
        var height = 3 * Canvas.PtToPx(_settings.FontSizeNormalInPt) - FrameDistance;
        var p = new Point2D(_linePlotChart.Aoi.LeftCorner.X, CanvasHeight - height);
        DrawPlaneLegend(p);
        if (_settings.ShowLegend)
        {
            // The same offset is passed so the line plot's own legend lines up with the plane
            // legend.
            _linePlotChart.RenderLegend(height);
        }
    }

    protected override int GetLegendHeight()
    {
        // The base height covers one text line plus half a line spacing plus four frame distances.
        // For example, with 8 px half spacing, 16 px font and FrameDistance 5, that is 8 + 16 + 20
        // = 44.
        var legendHeight = Convert.ToInt32(HalfLineSpacing + Canvas.PtToPx(_settings.FontSizeNormalInPt) + 4 * FrameDistance);
        if (!_settings.ShowLegend)
        {
            return legendHeight;
        }

        // With the legend shown, two more text lines and two more frame distances are added. In
        // the example that gives 44 + 37 + 5 = 86.
        legendHeight += 2 * Canvas.PtToPx(_settings.FontSizeNormalInPt) + FrameDistance;
        legendHeight += FrameDistance;
        return legendHeight;
    }

    protected override void GetCoordinateSystem(int legendHeight)
    {
        // The width of the standard sample text becomes the left margin reserved for axis labels.
        var yTxtExtension = MeasureText(
            StdMeasureText,
            _settings.FontName,
            _settings.FontSizeNormalInPt,
            FontType.Proportional,
            FontWeight.Regular
        );
        var delta = new Point2D(Convert.ToInt32(yTxtExtension.Width), 0);
        // The plot area takes the remaining width and the full height minus the legend.
        var extension = new Size2D(CanvasWidth - delta.X, CanvasHeight - legendHeight);
        AoI = new AoI(extension, delta, _settings.FrameWidth, _settings.DrawFrame);
    }

    protected override void DrawCoordinateSystem()
    {
        // A fully transparent image the size of the plot area is placed on the canvas before the
        // axes are drawn.
        var frame = Gfx.Image(AoI.LeftCorner.X, AoI.LeftCorner.Y, AoI.Extension.Width, AoI.Extension.Height, CreateBitmap(AoI.Extension.Width, AoI.Extension.Height));
        Canvas.Childrens.Add(frame);
        _linePlotChart.RenderCoordinateSystem();
    }

    private LinePlot CreatePlot()
    {
        var axis = new Axis(_settings.MinLimitAbcissa, _settings.MaxLimitAbcissa, _settings.StepCountAbcissa,
            _settings.TextForAbcissa, _settings.DigitsAbcissa);
        var plot = new LinePlot(new Axis(_settings.MinLimitMajorAxis, _settings.MaxLimitMajorAxis, _settings.StepCountMajorAxis,
            _settings.TextForMajorAxis, _settings.DigitsMajorAxis), axis);

        switch (_settings.ColourVectorStyle)
        {
            case ColourVectorStyle.Absolute:
                RenderAsAbsoluteGamut(ref plot);
                break;

            case ColourVectorStyle.Coordinates:
                DisplayAsCoords(ref plot);
                break;

            // Normalized is handled here together with any other enum value.
            default:
                RenderAsNormalizedGamut(ref plot);
                break;

        }
        return plot;
    }

    private void DrawPlaneLegend(Point2D p)
    {
        // The sample line is 5% of the plot-area width, and each label box is eight font heights
        // wide.
        var lineWidth = (int)(AoI.Extension.Width * 0.05);
        var textWidth = Canvas.PtToPx(_settings.FontSizeNormalInPt) * 8;
        var styleTest = Gfx.StrokeStyle(1, _settings.TestColour);
        var styleRef = Gfx.StrokeStyle(1, _settings.ReferenceColour);

        Canvas.Childrens.Add(Gfx.Line(p.X, p.Y, p.X + lineWidth, p.Y, styleTest));
        p.X += lineWidth + FrameDistance;
        Canvas.Childrens.Add(Gfx.Text(_settings.TextForTestSpectrum, p.X, p.Y, textWidth, _legendTextStyle));
        // The second row returns to the plot's left edge and moves down one text line plus half a
        // line spacing.
        p.X = _linePlotChart.Aoi.LeftCorner.X;
        p.Y += HalfLineSpacing + Canvas.PtToPx(_settings.FontSizeNormalInPt);
        Canvas.Childrens.Add(Gfx.Line(p.X, p.Y, p.X + lineWidth, p.Y, styleRef));
        p.X += lineWidth + FrameDistance;
        Canvas.Childrens.Add(Gfx.Text(_settings.TextForRefernceSpectrum, p.X, p.Y, textWidth, _legendTextStyle));

    }

    private void RenderAsNormalizedGamut(ref LinePlot plot)
    {
        // Normalized gamut coordinates are multiplied by 25. For example, a point (0.8, -0.4) is
        // plotted at (20, -10).
        const double scaleTo = 25.0;
        var pointTest = new ObservableCollection<LinePlotSample>();
        foreach (var s in Data.Tm30SpectralCalculations.NormalizedGamutOfTest)
        {
            pointTest.Add(new LinePlotSample(s.X * scaleTo, s.Y * scaleTo, _settings.TestColour, SampleVisualisation.None));
        }

        var pointRef = new ObservableCollection<LinePlotSample>();
        foreach (var s in Data.Tm30SpectralCalculations.NormalizedGamutOfReference)
        {
            pointRef.Add(new LinePlotSample(s.X * scaleTo, s.Y * scaleTo, _settings.ReferenceColour, SampleVisualisation.None));
        }
        RenderGamut(ref plot, pointTest, pointRef);
        // Connector lines use the reference colour but the test stroke width.
        var interConnectStyle = Gfx.StrokeAndFillStyle(_settings.StrokeWidthTest, _settings.ReferenceColour, DialColors.Transparent);
        // Pairs the i-th reference point with the i-th test point by index, so the reference list
        // must be at least as long as the test list. Each pair becomes its own two-point curve
        // named E0, E1, and so on.
        for (int i = 0; i < pointTest.Count; i++)
        {
            plot.AddNewCurve(new Curve(new ObservableCollection<LinePlotSample>
                {
                    new(pointRef[i].X, pointRef[i].Y, _settings.ReferenceColour, SampleVisualisation.None),
                    new(pointTest[i].X, pointTest[i].Y, _settings.ReferenceColour, SampleVisualisation.None)
                },
                plot.MajorAxis, $"E{i}", interConnectStyle, false));
        }
    }

    private void RenderAsAbsoluteGamut(ref LinePlot plot)
    {
        var pointTest = new ObservableCollection<LinePlotSample>();
        foreach (var s in Data.Tm30SpectralCalculations.AbsoluteGamutOfTest)
        {
            pointTest.Add(new LinePlotSample(s.A, s.B, _settings.TestColour, SampleVisualisation.None));
        }

        var pointRef = new ObservableCollection<LinePlotSample>();
        foreach (var s in Data.Tm30SpectralCalculations.AbsoluteGamutOfReference)
        {
            pointRef.Add(new LinePlotSample(s.A, s.B, _settings.ReferenceColour, SampleVisualisation.None));
        }

        RenderGamut(ref plot, pointTest, pointRef);
    }

    private void RenderGamut(ref LinePlot plot, ObservableCollection<LinePlotSample> testSamples, ObservableCollection<LinePlotSample> refSamples)
    {
        var testStyle = Gfx.StrokeAndFillStyle(_settings.StrokeWidthTest, _settings.TestColour, DialColors.Transparent);
        var testCurve = new Curve(testSamples, plot.MajorAxis, "Test", testStyle);
        // Appends the first sample again to close the polygon. First() throws
        // InvalidOperationException when the gamut data is empty.
        testCurve.Samples.Add(testCurve.Samples.First());
        plot.AddNewCurve(testCurve);

        var refStyle = Gfx.StrokeAndFillStyle(_settings.StrokeWidthReference, _settings.ReferenceColour, DialColors.Transparent);
        var refCurve = new Curve(refSamples, plot.MajorAxis, "Reference", refStyle);
        refCurve.Samples.Add(refCurve.Samples.First());
        plot.AddNewCurve(refCurve);
    }

    private void DisplayAsCoords(ref LinePlot plot)
    {
        // This style adds only points and no curves. Test and reference points differ only by
        // colour.
        foreach (var sample in Data.Tm30SpectralCalculations.TestCoords)
        {
            plot.Points.Add(new LinePlotSample(sample.A, sample.B, _settings.TestColour, SampleVisualisation.Point));
        }
        foreach (var sample in Data.Tm30SpectralCalculations.RefCoords)
        {
            plot.Points.Add(new LinePlotSample(sample.A, sample.B, _settings.ReferenceColour, SampleVisualisation.Point));
        }
    }

    /// <summary>
    /// Returns PNG bytes for a width by height image. Every index from 0 to width * height - 1 is
    /// set to transparent, so the encoded image is fully transparent.
    /// </summary>
    private byte[] CreateBitmap(int width, int height)
    {
        var pixel = new SKColor[width * height];
        for (int r = 1; r <= height; r++)
        {
            for (int d = 1; d <= height; d++)
            {
                for (int c = 0; c < width; c++)
                {
                    pixel[(height - d) * width + c] = SKColors.Transparent;
                }
            }
        }
        // Each SKColor goes through its string form into a DialColorWrapper, then back to
        // SKColor in BitmapFactory.
        return BitmapFactory.GetBitmapFromPixelAsByteArray(width, height, pixel.Select(skColor => new DialColorWrapper(skColor.ToString())).ToArray());
    }
}
#endregion
#endregion
