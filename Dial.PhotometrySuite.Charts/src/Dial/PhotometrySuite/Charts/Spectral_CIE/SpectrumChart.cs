/*
 * Draws the emission spectrum of the first equipment as a line plot over wavelength, normalised to
 * a peak of 1, with an optional rainbow gradient fill. Create fixes the drawing order: first the
 * coordinate area is computed, then a LinePlotChart is built on it to draw the legend, axes and
 * curves, and the gradient fill and frame come last. The chart always reports itself available,
 * and its validation never throws.
 */
using System.Collections.ObjectModel;
using Dial.PhotometrySuite.Charts.Basics;
using Dial.PhotometrySuite.Charts.DataInterface;
using Dial.PhotometrySuite.Charts.Public;
using Dial.PhotometrySuite.Core.DataInterface;
using Dial.PhotometrySuite.Core.Public;
using Dial.PhotometrySuite.Gfx.Factory;
using Dial.PhotometrySuite.Gfx.Interface;
using Dial.PhotometrySuite.Gfx.Interface.Base;
using SkiaSharp;

namespace Dial.PhotometrySuite.Charts.Spectral_CIE
{
    internal class SpectrumChart : PhotometryChart, ISpectrumChart
    {
        /// <summary>
        /// Shared by all instances and filled once by the static constructor from the CIE colour
        /// table; FillSpectrum reads every fourth entry.
        /// </summary>
        private static readonly List<DialColorWrapper> RgbColours;
        private readonly ISpectrumChartSettings _settings;

        private LinePlotChart _linePlotChart;


        static SpectrumChart()
        {
            RgbColours = new List<DialColorWrapper>();
            foreach (var colour in CieStandards.RgbColours)
            {
                RgbColours.Add(new DialColorWrapper(colour));
            }
        }

        public SpectrumChart(IPhotometryData data, ISpectrumChartSettings settings) : base(data, settings)
        {
            _settings = settings;
        }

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
            // The area must exist before the LinePlotChart is built, and the LinePlotChart must
            // exist before DrawLegend and DrawCoordinateSystem delegate to it.
            GetCoordinateSystem(GetLegendHeight());

            _linePlotChart = new LinePlotChart(this, CreatePlot(), _settings);

            DrawLegend();

            DrawCoordinateSystem();
            _linePlotChart.RenderCurves();

            // The gradient fill is added to the canvas after the curves.
            if (_settings.FillCurve)
            {
                FillSpectrum();
            }

            DrawFrame();
            return new BitmapWrapper(Canvas.Transform());
        }

        protected override void DrawLegend()
        {
            _linePlotChart.RenderLegend(0);
        }

        protected override int GetLegendHeight()
        {
            // Leaves room for one line of normal-size text plus four frame distances.
            return 4 * FrameDistance + Canvas.PtToPx(_settings.FontSizeNormalInPt);
        }

        protected override void GetCoordinateSystem(int legendHeight)
        {
            // The area is shifted right by the measured width of StdMeasureText and narrowed by
            // the same amount.
            var valueDimension = MeasureText(StdMeasureText, _settings.FontName, _settings.FontSizeNormalInPt);
            var start = new Point2D(Convert.ToInt32(valueDimension.Width), 0);
            var extension = new Size2D(CanvasWidth - start.X, CanvasHeight - legendHeight);

            AoI = new AoI(extension, start, _settings.FrameWidth, _settings.DrawFrame);
        }

        protected override void DrawCoordinateSystem()
        {
            _linePlotChart.RenderCoordinateSystem();
        }

        private LinePlot CreatePlot()
        {
            var samples = new ObservableCollection<LinePlotSample>();
            // Only the first equipment's spectrum is plotted; Wavelengths and EmissionValues are
            // read by the same index and must be the same length.
            var spectrum = Data.ReadModel.Equipments[0].Spectrum;

            // This factor is the reciprocal of the peak, so every value is scaled against a peak
            // of 1. For example, a peak of 2.5 gives 0.4, and a value of 1.25 becomes 0.5.
            var maxValue = 1.0 / spectrum.EmissionValues.Max();
            for (var i = 0; i < spectrum.Wavelengths.Length; i++)
            {
                samples.Add(new LinePlotSample(spectrum.Wavelengths[i], spectrum.EmissionValues[i] * maxValue,
                    _settings.FrameFillColor, SampleVisualisation.None));
            }

            // The abscissa settings form the minor axis; the LinePlot constructor takes the major
            // axis first.
            var minorAxis = new Axis(_settings.MinLimitAbcissa, _settings.MaxLimitAbcissa,
                _settings.StepCountAbcissa, _settings.TextForAbcissa, _settings.DigitsAbcissa);
            var chart = new LinePlot(new Axis(_settings.MinLimitMajorAxis, _settings.MaxLimitMajorAxis,
                _settings.StepCountMajorAxis, _settings.TextForMajorAxis, _settings.DigitsMajorAxis), minorAxis);

            var emissionCurveStyle = Gfx.StrokeAndFillStyle(_settings.CoordSysWidth, _settings.FrameFillColor,
                DialColors.Transparent);

            var emissionCurve = new Curve(samples, chart.MajorAxis, "Emissionen", emissionCurveStyle, true);

            // Samples at zero height at 780 nm and then 380 nm, the ends of the visible range,
            // bring a polygon outline back along the baseline.
            if (emissionCurve.IsPolygon)
            {
                emissionCurve.Samples.Add(new LinePlotSample(780, 0, _settings.FrameFillColor, SampleVisualisation.None));
                emissionCurve.Samples.Add(new LinePlotSample(380, 0, _settings.FrameFillColor, SampleVisualisation.None));
            }


            chart.AddNewCurve(emissionCurve);

            return chart;
        }

        private void FillSpectrum()
        {
            var spectrumStops = new Collection<Tuple<DialColorWrapper, int>>();
            // The 100 stops at offsets 0 to 99 use indices 0, 4, …, 396, so RgbColours needs at
            // least 397 entries.
            for (int i = 0; i < 100; i++)
            {
                spectrumStops.Add(new Tuple<DialColorWrapper, int>(RgbColours[i * 4], i));
            }

            var spectrum = Gfx.LinearGradient("Spectrum", spectrumStops);

            Canvas.Definitions.Add(spectrum);

            // The gradient is registered in the canvas definitions and then used as the fill, with
            // FrameColor outlining each curve's polygon.
            var stroke = Gfx.StrokeAndFillStyle(_settings.CoordSysWidth, _settings.FrameColor, spectrum);

            foreach (var curve in _linePlotChart.Plot.Curves)
            {
                Canvas.Childrens.Add(Gfx.Polygon(_linePlotChart.GetPointsForCurve(curve), stroke));
            }
        }
    }
}
