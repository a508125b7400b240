/*
 * Exercises the Charts module end to end. AllCharts builds each chart kind with its default
 * settings from the sample files; the first test renders every one of them to PNG and checks size
 * and content, and other tests read geometry and labels back from SVG output. Further tests cover
 * when UGR and glare rating charts report themselves available, the column headings of a table for
 * an asymmetric luminaire, and the ANSI quadrangle tables.
 */
using System.Globalization;
using System.Xml.Linq;
using Dial.PhotometrySuite.Charts.DataInterface;
using Dial.PhotometrySuite.Charts.DataInterface.GlareRatingChart;
using Dial.PhotometrySuite.Charts.Public;
using Dial.PhotometrySuite.Core.BaseFormat;
using Dial.PhotometrySuite.Core.MathFunctions;
using Dial.PhotometrySuite.Core.Public;
using Dial.PhotometrySuite.ErrorHandling.Public;
using Dial.PhotometrySuite.Gfx.Factory;
using SkiaSharp;
using Xunit;
using AnalyticsModule = Dial.PhotometrySuite.Analytics.Module;
using ChartsModule = Dial.PhotometrySuite.Charts.Module;
using CoreModule = Dial.PhotometrySuite.Core.Module;

namespace Tests.Charts {
   /// <summary>The charts of Charts.Module with their default settings on the sample files.</summary>
   public class ChartTests {
      [Fact]
      public void Every_chart_kind_draws_a_picture_of_its_settings_size() {
         foreach (var (kind, chart, settings) in AllCharts()) {
            // Create(GfxFormat.Png) hands back the rendered SKBitmap inside WrappedBitmap; using
            // frees its native memory after each chart.
            using var bitmap = (SKBitmap)chart.Create(GfxFormat.Png).WrappedBitmap;

            // The settings object checked is the very one the chart was built with, so its
            // Dimensions must equal the bitmap's pixel size exactly.
            Assert.True(settings.Dimensions.Width == bitmap.Width && settings.Dimensions.Height == bitmap.Height,
               $"{kind}: {bitmap.Width} x {bitmap.Height}, settings {settings.Dimensions}");
            var pixels = bitmap.Pixels;
            // Every pixel is compared with the first one; a picture of a single colour would mean
            // nothing was drawn on the background.
            Assert.True(pixels.Any(p => p != pixels[0]), $"{kind}: one colour only");
         }
      }

      [Fact]
      public void A_ugr_table_with_reflectances_other_than_15_is_not_available() {
         var data = TestData.Parse("downlight.ldt");
         var settings = ChartsModule.ChartSettings.CreateForUgrTableChart();
         // With the default settings the table is available.
         Assert.True(ChartsModule.Charts.CreateUgrTableChartV2(data, settings).IsAvailable());

         // Replacing the default reflectance set with a zero-filled 2 x 3 array is enough to make
         // the same data unavailable.
         settings.Reflections = new double[2, 3];
         Assert.False(ChartsModule.Charts.CreateUgrTableChartV2(data, settings).IsAvailable());
      }

      [Fact]
      public void A_glare_rating_chart_without_a_valid_observer_reports_it_and_throws_on_validation() {
         var observer = ChartsModule.ChartSettings.CreateGlareRatingObserverData();
         // IsValid is not set, so the observer starts out invalid.
         observer.GlareRatingCalcResult = ChartsModule.ChartSettings.CreateGlareRatingCalcResult(new[] { 30.0 }, new[] { 0.0 }, 0);
         var chart = ChartsModule.Charts.CreateGlareRatingPointChart(ChartsModule.ChartSettings.CreateGlareRatingPointChartSettings(observer, 400, 0, 0));

         Assert.False(chart.IsAvailable());
         Assert.Throws<PhotometrySuiteException>(() => chart.ValidateAndThrow());
         // The chart is not rebuilt: it holds on to the observer object, so setting IsValid
         // afterwards changes what the same chart instance answers.
         observer.IsValid = true;
         Assert.True(chart.IsAvailable());
      }

      [Fact]
      public void The_polar_curve_reaches_the_radius_of_the_maximum_intensity_on_the_ring_scale() {
         var data = TestData.Parse("downlight.ldt");
         var svg = XDocument.Parse((string)ChartsModule.Charts.CreatePolarLdcChart(data, ChartsModule.ChartSettings.CreateForPolarLdc())
            .Create(GfxFormat.Svg).WrappedBitmap);
         XNamespace ns = "http://www.w3.org/2000/svg";
         // SVG numbers use a decimal point, hence the invariant culture regardless of the
         // machine's culture.
         double Number(XElement e, string name) => double.Parse((string)e.Attribute(name), CultureInfo.InvariantCulture);

         // Ring k has the radius k·step around the centre; the intensity labels sit on the rings,
         // one intensity step apart.
         var rings = svg.Descendants(ns + "circle").ToList();
         // All rings are taken as concentric, so the first circle gives the centre.
         var (centreX, centreY) = (Number(rings[0], "cx"), Number(rings[0], "cy"));
         // The outermost radius divided by the number of rings gives the radius per ring; for
         // example 5 rings with an outer radius of 200 give a step of 40, and ring k lies at 40·k.
         var step = rings.Max(r => Number(r, "r")) / rings.Count;
         // Texts that parse as positive integers are taken as intensity labels, sorted ascending;
         // any other text becomes -1 and is dropped.
         var labels = svg.Descendants(ns + "text").Select(t => int.TryParse(t.Value, out var v) ? v : -1).Where(v => v > 0).OrderBy(v => v).ToList();
         // The gap between the two smallest labels is the intensity one ring step stands for.
         var intensityStep = labels[1] - labels[0];

         // The first polygon is the curve; its points attribute is "x,y x,y …", and reach is the
         // largest distance of any point from the centre.
         var reach = svg.Descendants(ns + "polygon").First().Attribute("points")!.Value
            .Split(' ').Select(p => p.Split(',').Select(c => double.Parse(c, CultureInfo.InvariantCulture)).ToArray())
            .Max(p => Math.Sqrt((p[0] - centreX) * (p[0] - centreX) + (p[1] - centreY) * (p[1] - centreY)));

         // Maximum intensity divided by the intensity per ring, times the radius per ring, is the
         // expected reach; for example 500 cd with 100 cd per ring and a step of 40 gives 200, and
         // the curve must reach it within 2 units.
         Assert.Equal(data.Calculations.GetMaxIntensity() / intensityStep * step, reach, 2.0);
      }

      [Fact]
      public void The_table_of_a_luminaire_without_symmetry_has_its_columns_over_the_full_circle() {
         var svg = XDocument.Parse((string)ChartsModule.Charts.CreateLightDistributionDataTableChart(TestData.Parse("asymmetric.ldt"),
            ChartsModule.ChartSettings.CreateForDataTableChart()).Create(GfxFormat.Svg).WrappedBitmap);

         // Column headings are the SVG texts that begin with "C" and end with "°".
         var columns = svg.Descendants(XName.Get("text", "http://www.w3.org/2000/svg")).Select(t => t.Value).Where(t => t.StartsWith("C") && t.EndsWith("°"));
         // The sequence must be exactly C0°, C30°, …, C330°, in order: twelve columns 30° apart
         // covering the full circle.
         Assert.Equal(Enumerable.Range(0, 12).Select(i => $"C{i * 30}°"), columns);
      }

      [Fact]
      public void A_2700_K_chromaticity_lies_in_the_2700_K_seven_step_quadrangle_only() {
         // Each public property of AnsiStandards is a static CieXYZ array; every one must hold
         // exactly six entries with a positive X.
         Assert.All(typeof(AnsiStandards).GetProperties(), p => Assert.Equal(6, ((CieXYZ[])p.GetValue(null)).Count(c => c.X > 0)));

         // The Planckian locus at 2700 K (CIE 1931 x, y).
         var (x, y) = (0.4599, 0.4106);
         // The quadrangle's corners are entries 1 to 4; i % 4 + 1 joins them into edges 1→2, 2→3,
         // 3→4 and 4→1 (for i = 4, 4 % 4 + 1 = 1). The 2-D cross product of each edge with the
         // point is non-negative when the point lies left of or on the edge, so a point passing
         // all four edges is inside a quadrangle whose corners run counter-clockwise.
         bool Inside(CieXYZ[] set) => Enumerable.Range(1, 4).All(i => {
            var (a, b) = (set[i], set[i % 4 + 1]);
            return (b.X - a.X) * (y - a.Y) - (b.Y - a.Y) * (x - a.X) >= 0;
         });
         Assert.True(Inside(AnsiStandards.C78_2700K_7StepSDCM));
         Assert.False(Inside(AnsiStandards.C78_3000K_7StepSDCM));
      }

      /// <summary>Each chart kind with its default settings: light distributions from downlight.ldt,
      /// spectral charts from white-led.txt, the sky chart from sky-transmission.txt.</summary>
      private static IEnumerable<(string Kind, IChart Chart, ISettings Settings)> AllCharts() {
         // Each call parses a fresh data object, so the charts share no data and the conversion
         // done for the emergency table below touches no other chart.
         IPhotometryData Ldt() => TestData.Parse("downlight.ldt");

         // An iterator: each chart is built only when the loop consuming AllCharts reaches it, and
         // it is yielded with the settings object it was given.
         var polar = ChartsModule.ChartSettings.CreateForPolarLdc();
         yield return ("polar", ChartsModule.Charts.CreatePolarLdcChart(Ldt(), polar), polar);
         var cartesian = ChartsModule.ChartSettings.CreateForCartesianLdc();
         yield return ("cartesian", ChartsModule.Charts.CreateCartesianLdcChart(Ldt(), cartesian), cartesian);
         var luminance = ChartsModule.ChartSettings.CreateForLuminanceChart();
         yield return ("luminance", ChartsModule.Charts.CreateLuminanceChart(Ldt(), luminance), luminance);
         var cone = ChartsModule.ChartSettings.CreateForConeChart();
         yield return ("cone", ChartsModule.Charts.CreateConeChart(Ldt(), cone), cone);
         var isolux = ChartsModule.ChartSettings.CreateIsoluxChartSettings();
         yield return ("isolux", ChartsModule.Charts.CreateIsoluxChart(Ldt(), isolux), isolux);
         var table = ChartsModule.ChartSettings.CreateForDataTableChart();
         yield return ("data table", ChartsModule.Charts.CreateLightDistributionDataTableChart(Ldt(), table), table);
         var ugr = ChartsModule.ChartSettings.CreateForUgrTableChart();
         yield return ("ugr", ChartsModule.Charts.CreateUgrTableChart(Ldt(), ugr), ugr);
         // A separate settings object keeps the two UGR table versions from sharing state.
         var ugr2 = ChartsModule.ChartSettings.CreateForUgrTableChart();
         yield return ("ugr v2", ChartsModule.Charts.CreateUgrTableChartV2(Ldt(), ugr2), ugr2);
         var emergency = ChartsModule.ChartSettings.CreateEmergencySpacingTableSettings();
         var emergencyData = Ldt();
         // The conversion to absolute values happens on this chart's own data, before the
         // emergency table is created from it.
         emergencyData.ConvertFromRelativeToAbsolute();
         yield return ("emergency", ChartsModule.Charts.CreateEmergencySpacingTable(emergencyData, emergency), emergency);

         var view = ChartsModule.ChartSettings.CreateForViewChart();
         yield return ("view", ViewChart(Ldt(), view), view);

         // IsValid is set because an invalid observer makes the glare rating charts unavailable,
         // as the earlier test shows; each call builds a new observer, so the grid gets two
         // distinct ones.
         IGlareRatingObserverData Observer() {
            var observer = ChartsModule.ChartSettings.CreateGlareRatingObserverData();
            observer.GlareRatingCalcResult = ChartsModule.ChartSettings.CreateGlareRatingCalcResult(new[] { 20.0, 35.0, 55.0 }, new[] { 0.0, 1.0, 2.0 }, 2);
            observer.IsValid = true;
            return observer;
         }
         var point = ChartsModule.ChartSettings.CreateGlareRatingPointChartSettings(Observer(), 400, 0, 0);
         yield return ("glare point", ChartsModule.Charts.CreateGlareRatingPointChart(point), point);
         var grid = ChartsModule.ChartSettings.CreateGlareRatingGridChartSettings(new List<IGlareRatingObserverData> { Observer(), Observer() },
            2, 1, 0, 0, true, true, 0, 500, 0, 0);
         yield return ("glare grid", ChartsModule.Charts.CreateGlareRatingGridChart(grid), grid);

         // Each line of the sky file that does not start with "#" holds one number, read with the
         // invariant culture.
         var sky = ChartsModule.ChartSettings.CreateForHemisphericalTransmissionChart(File.ReadAllLines(TestData.PathOf("sky-transmission.txt"))
            .Where(l => !l.StartsWith("#")).Select(l => double.Parse(l, CultureInfo.InvariantCulture)).ToArray());
         yield return ("sky", ChartsModule.Charts.CreateHemisphericalTransmissionChart(sky), sky);

         var led = Spectral("white-led.txt");
         // The spectral results build on one another: XYZ coordinates first, the 1960 UCS
         // coordinates from them, the correlated colour temperature from those, and the TM-30
         // calculation at that temperature, before the charts that use them are created.
         var cie15 = led.Cie15SpectralCalculations;
         var xyz = cie15.GetCie1931XyzCoordinates();
         var uv = cie15.GetCie1960UcsCoordinates(xyz);
         cie15.TryGetCieCctValue(uv, out var cct);
         led.Tm30SpectralCalculations.DoColourRenditionCalculation(cct);

         var spectrum = ChartsModule.ChartSettings.CreateForSpectrumChart();
         yield return ("spectrum", ChartsModule.Charts.CreateSpectrumChart(led, spectrum), spectrum);
         var xy = ChartsModule.ChartSettings.CreateForCieChromaticityChart();
         // The chromaticity charts take arrays of points to mark; here each gets the single point
         // of the LED.
         yield return ("cie xy", ChartsModule.Charts.CreateCieXyzChart(led, new[] { xyz }, xy), xy);
         var uv1960 = ChartsModule.ChartSettings.CreateForCieChromaticityChart();
         yield return ("cie 1960", ChartsModule.Charts.CreateCieUcs1960Chart(led, new[] { uv }, uv1960), uv1960);
         var uv1976 = ChartsModule.ChartSettings.CreateForCieChromaticityChart();
         // The 1976 coordinates are derived from the 1960 ones computed above.
         yield return ("cie 1976", ChartsModule.Charts.CreateCieUcsLuv1976Chart(led, new[] { cie15.GetCie1976UcsLuvCoordinates(uv) }, uv1976), uv1976);
         var rfRg = ChartsModule.ChartSettings.CreateForRfRgChart();
         yield return ("rf rg", ChartsModule.Charts.CreateRfRgChart(led, rfRg, 85, 100), rfRg);
         var vector = ChartsModule.ChartSettings.CreateForColourShiftChart();
         yield return ("colour vector", ChartsModule.Charts.CreateColourVectorChart(led, vector), vector);
         var ansi = ChartsModule.ChartSettings.CreateForAnsiBinningChart();
         yield return ("ansi binning", ChartsModule.Charts.CreateAnsiBinningChart(led, new[] { xyz }, ansi), ansi);
      }

      /// <summary>Photometry data whose equipment carries the spectrum of a two-column file.</summary>
      private static IPhotometryData Spectral(string name) {
         // Lines starting with "#" are skipped; the rest are tab-separated numbers in the
         // invariant culture, the first column the wavelength and the second the emission value.
         var rows = File.ReadAllLines(TestData.PathOf(name)).Where(l => !l.StartsWith("#"))
            .Select(l => l.Split('\t').Select(c => double.Parse(c, CultureInfo.InvariantCulture)).ToArray()).ToArray();
         var data = CoreModule.CreatePhotometryData();
         // The spectrum goes onto the first equipment of the data's change model, where the
         // spectral charts and calculations read it.
         data.ChangeModel.Equipments[0].Spectrum = new Spectrum(rows.Select(r => r[0]).ToArray(), rows.Select(r => r[1]).ToArray());
         return data;
      }

      /// <summary>The top view of a 10 x 8 x 3 m room with 3 x 2 luminaires.</summary>
      private static IChart ViewChart(IPhotometryData data, IViewSettings settings) {
         var roomParams = AnalyticsModule.CreateRoomParameters();
         roomParams.Length = 10;
         roomParams.Width = 8;
         roomParams.Height = 3;
         // Case unwraps the successful value or throws InvalidOperationException carrying the
         // error, so a failed room setup stops the test at its cause.
         var room = AnalyticsModule.CreateRoom(roomParams).Case(r => r, e => throw new InvalidOperationException(e));
         // The field arrangement places 3 x 2 luminaires in the room described by the same
         // parameters.
         var field = AnalyticsModule.CreateFieldArrangement(AnalyticsModule.CreateFieldArrangementParameters(roomParams), 3, 2)
            .Case(f => f, e => throw new InvalidOperationException(e));
         var result = AnalyticsModule.CreateUtilizationCalculator(room, field, data).GetIlluminanceForExistingArrangement(0.8)
            .Case(r => r, e => throw new InvalidOperationException(e));
         return ChartsModule.Charts.CreateViewChart(room, result, data, settings);
      }
   }
}
