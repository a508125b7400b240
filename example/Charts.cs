/*
 * Turns a photometry file, a two-column spectrum or a list of numbers into a chart image. Chart
 * looks the kind up by name in ChartKinds. The kind's Create delegate reads the input and builds
 * the chart, and GfxFactory then serialises it. ReadSpectralPhotometry wraps a bare spectrum in a
 * new photometry data set, so the spectral charts get their CIE 15 and TM-30 calculators from that
 * set. Tm30 has to run on it before the Rf/Rg and colour-vector charts are made. The glare kinds
 * build their own observer data: GlareObserver rates 24 viewing directions from the luminaire's
 * intensities.
 */
using System.Globalization;
using Dial.PhotometrySuite.Charts.DataInterface.GlareRatingChart;
using Dial.PhotometrySuite.Charts.Public;
using Dial.PhotometrySuite.Core.BaseFormat;
using Dial.PhotometrySuite.Core.MathFunctions;
using Dial.PhotometrySuite.Core.Public;
using Dial.PhotometrySuite.ErrorHandling.Public;
using Dial.PhotometrySuite.Gfx.Factory;
using AnalyticsModule = Dial.PhotometrySuite.Analytics.Module;
using ChartsModule = Dial.PhotometrySuite.Charts.Module;
using CoreModule = Dial.PhotometrySuite.Core.Module;

namespace Example {
   internal static partial class Program {
      /// <summary>
      /// The chart kinds of the chart command: name, the input it reads and how the chart is made
      /// from it (always with the default settings of Charts.Module.ChartSettings).
      /// </summary>
      private static readonly (string Kind, string Input, Func<string, IChart> Create)[] ChartKinds = {
         ("polar-ldc", "ldt|ies", f => ChartsModule.Charts.CreatePolarLdcChart(ReadPhotometry(f), ChartsModule.ChartSettings.CreateForPolarLdc())),
         ("cartesian-ldc", "ldt|ies", f => ChartsModule.Charts.CreateCartesianLdcChart(ReadPhotometry(f), ChartsModule.ChartSettings.CreateForCartesianLdc())),
         ("luminance", "ldt|ies", f => ChartsModule.Charts.CreateLuminanceChart(ReadPhotometry(f), ChartsModule.ChartSettings.CreateForLuminanceChart())),
         ("cone", "ldt|ies", f => ChartsModule.Charts.CreateConeChart(ReadPhotometry(f), ChartsModule.ChartSettings.CreateForConeChart())),
         ("isolux", "ldt|ies", f => {
            var data = ReadPhotometry(f);
            // Unlike the other kinds, these settings are derived from the data itself, so the file
            // is read before the settings are made.
            var settings = ChartsModule.ChartSettings.CreateIsoluxChartSettingsWithPhotometry(data);
            // An IES file names no file inside it; its planes are labelled H.
            settings.IsPhotometryFileIes |= Path.GetExtension(f).Equals(".ies", StringComparison.OrdinalIgnoreCase);
            return ChartsModule.Charts.CreateIsoluxChart(data, settings);
         }),
         ("ldc-table", "ldt|ies", f => ChartsModule.Charts.CreateLightDistributionDataTableChart(ReadPhotometry(f), ChartsModule.ChartSettings.CreateForDataTableChart())),
         ("ugr-table", "ldt|ies", f => ChartsModule.Charts.CreateUgrTableChart(ReadPhotometry(f), ChartsModule.ChartSettings.CreateForUgrTableChart())),
         ("ugr-table-v2", "ldt|ies", f => ChartsModule.Charts.CreateUgrTableChartV2(ReadPhotometry(f), ChartsModule.ChartSettings.CreateForUgrTableChart())),
         ("glare-point", "ldt|ies", f => GlarePointChart(ReadPhotometry(f))),
         ("glare-grid", "ldt|ies", f => GlareGridChart(ReadPhotometry(f))),
         ("emergency-table", "ldt|ies", f => {
            // As in the emergency command: the spacings are worked out from absolute intensities.
            var data = ReadPhotometry(f);
            // The conversion changes this data set in place, so it has to happen before the table
            // is created from it.
            data.ConvertFromRelativeToAbsolute();
            return ChartsModule.Charts.CreateEmergencySpacingTable(data, ChartsModule.ChartSettings.CreateEmergencySpacingTableSettings());
         }),
         ("room-view", "ldt|ies", f => RoomViewChart(ReadPhotometry(f))),
         ("spectrum", "spectrum.txt", f => ChartsModule.Charts.CreateSpectrumChart(ReadSpectralPhotometry(f), ChartsModule.ChartSettings.CreateForSpectrumChart())),
         ("cie-xy", "spectrum.txt", f => {
            var data = ReadSpectralPhotometry(f);
            // The chart takes a list of points; here it holds only the single chromaticity point
            // of this spectrum.
            var xyz = data.Cie15SpectralCalculations.GetCie1931XyzCoordinates();
            return ChartsModule.Charts.CreateCieXyzChart(data, new[] { xyz }, ChartsModule.ChartSettings.CreateForCieChromaticityChart());
         }),
         ("cie-uv-1960", "spectrum.txt", f => {
            var data = ReadSpectralPhotometry(f);
            var cie15 = data.Cie15SpectralCalculations;
            // The 1960 UCS point is computed from the CIE 1931 result rather than directly from
            // the spectrum, so the two calls are chained.
            var uv = cie15.GetCie1960UcsCoordinates(cie15.GetCie1931XyzCoordinates());
            var settings = ChartsModule.ChartSettings.CreateForCieChromaticityChart();
            // The cie-xy kind uses the same chromaticity settings with their own axis texts, so
            // this kind overrides both texts to name the UCS coordinates.
            settings.TextForAbcissa = "u";
            settings.TextForMajorAxis = "v";
            return ChartsModule.Charts.CreateCieUcs1960Chart(data, new[] { uv }, settings);
         }),
         ("cie-uv-1976", "spectrum.txt", f => {
            var data = ReadSpectralPhotometry(f);
            var cie15 = data.Cie15SpectralCalculations;
            // The 1976 u'v' point is derived from the 1960 one, which in turn comes from XYZ:
            // three chained calls on the same calculator.
            var uv1976 = cie15.GetCie1976UcsLuvCoordinates(cie15.GetCie1960UcsCoordinates(cie15.GetCie1931XyzCoordinates()));
            var settings = ChartsModule.ChartSettings.CreateForCieChromaticityChart();
            settings.TextForAbcissa = "u'";
            settings.TextForMajorAxis = "v'";
            return ChartsModule.Charts.CreateCieUcsLuv1976Chart(data, new[] { uv1976 }, settings);
         }),
         ("rf-rg", "spectrum.txt", f => {
            var data = ReadSpectralPhotometry(f);
            // Tm30 runs the colour rendition calculation first; only after that do the Try getters
            // have results to return.
            var tm30 = Tm30(data);
            tm30.TryGetRfValue(out var rf);
            tm30.TryGetRgValue(out var rg);
            Console.WriteLine(Invariant($"Rf, Rg:           {rf:F1}, {rg:F1}"));
            return ChartsModule.Charts.CreateRfRgChart(data, ChartsModule.ChartSettings.CreateForRfRgChart(), rf, rg);
         }),
         ("colour-vector", "spectrum.txt", f => {
            var data = ReadSpectralPhotometry(f);
            // Only the side effect is needed here. The calculation runs on
            // data.Tm30SpectralCalculations, and the chart then reads it through data.
            Tm30(data);
            return ChartsModule.Charts.CreateColourVectorChart(data, ChartsModule.ChartSettings.CreateForColourShiftChart());
         }),
         ("ansi-binning", "spectrum.txt", f => {
            var data = ReadSpectralPhotometry(f);
            var xyz = data.Cie15SpectralCalculations.GetCie1931XyzCoordinates();
            return ChartsModule.Charts.CreateAnsiBinningChart(data, new[] { xyz }, ChartsModule.ChartSettings.CreateForAnsiBinningChart());
         }),
         ("sky", "sky-transmission.txt", f => {
            // One value per line, in file order. The count is printed so a file with a missing or
            // surplus patch value can be spotted.
            var values = ReadNumbers(f);
            Console.WriteLine($"Tregenza patches: {values.Length}");
            return ChartsModule.Charts.CreateHemisphericalTransmissionChart(ChartsModule.ChartSettings.CreateForHemisphericalTransmissionChart(values));
         }),
      };

      /// <summary>
      /// Draws one chart kind from a file and writes it as PNG (default), BMP, SVG or XAML.
      /// </summary>
      private static void Chart(string[] args) {
         // FirstOrDefault on a value-tuple array yields the default tuple when nothing matches, so
         // a null Kind means the name is unknown. For example, "cones" prints the list and returns
         // without writing any file.
         var kind = ChartKinds.FirstOrDefault(k => k.Kind == args[0]);
         if (kind.Kind == null) {
            Console.Error.WriteLine("chart kinds: " + string.Join(", ", ChartKinds.Select(k => $"{k.Kind} <{k.Input}>")));
            return;
         }
         // The fourth argument is parsed case-insensitively, so "svg" and "SVG" both work. Without
         // it the format is PNG, and an unknown name makes Enum.Parse throw.
         var format = args.Length > 3 ? (GfxFormat)Enum.Parse(typeof(GfxFormat), args[3], true) : GfxFormat.Png;

         var chart = kind.Create(args[1]);
         // An unavailable chart is reported but not treated as an error; the chart is still
         // rendered and written.
         if (!chart.IsAvailable()) {
            Console.WriteLine("Available:        no (drawn anyway)");
         }
         // The chart is built for the chosen format, and the factory for that same format turns
         // the graphic into file bytes.
         var bytes = new GfxFactory(format).SaveToByteArray(chart.Create(format));
         File.WriteAllBytes(args[2], bytes);
         Console.WriteLine($"Written:          {args[2]} ({kind.Kind}, {format}, {bytes.Length} bytes)");
      }

      /// <summary>
      /// A photometry data set whose (only) equipment carries the spectrum of a two-column file,
      /// as the spectral charts and calculations read it: ReadModel.Equipments[0].Spectrum.
      /// </summary>
      private static IPhotometryData ReadSpectralPhotometry(string path) {
         // Text after '#' is dropped, and space, tab, semicolon and comma all separate columns.
         // Rows with fewer than two columns are skipped, and extra columns are ignored. For
         // example, "555, 0.98 # peak" gives (555, 0.98). Parsing is invariant, so decimals must
         // use '.', and a non-numeric first or second column throws.
         var rows = File.ReadAllLines(path)
            .Select(line => line.Split('#')[0].Split(new[] { ' ', '\t', ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
            .Where(columns => columns.Length >= 2)
            .Select(columns => (Lambda: double.Parse(columns[0], CultureInfo.InvariantCulture), Value: double.Parse(columns[1], CultureInfo.InvariantCulture)))
            .ToArray();
         var data = CoreModule.CreatePhotometryData();
         // The spectrum goes into the first equipment of a freshly created data set, which carries
         // no photometry of its own.
         data.ChangeModel.Equipments[0].Spectrum = new Spectrum(rows.Select(r => r.Lambda).ToArray(), rows.Select(r => r.Value).ToArray());
         // With no parsed row, First() throws, so an empty file fails here. The printed range is
         // first to last as given in the file, not minimum to maximum.
         Console.WriteLine($"Spectrum:         {Path.GetFileName(path)} ({rows.Length} values, {rows.First().Lambda}-{rows.Last().Lambda} nm)");
         return data;
      }

      /// <summary>TM-30 of the data's spectrum, at the CCT that CIE 15 gives for it.</summary>
      private static ISpectralCalculatorTM30 Tm30(IPhotometryData data) {
         // TM-30 needs a CCT to compare against. It is taken from the chain XYZ, then 1960 uv,
         // then CCT. The Try result is not checked before cct is used.
         var cie15 = data.Cie15SpectralCalculations;
         cie15.TryGetCieCctValue(cie15.GetCie1960UcsCoordinates(cie15.GetCie1931XyzCoordinates()), out var cct);
         var tm30 = data.Tm30SpectralCalculations;
         tm30.DoColourRenditionCalculation(cct);
         return tm30;
      }

      /// <summary>
      /// One number per line: '#' starts a comment, and blank or comment-only lines are skipped.
      /// For example, "0.45 # patch 1" gives 0.45, while a line holding two numbers makes the parse
      /// throw.
      /// </summary>
      private static double[] ReadNumbers(string path) => File.ReadAllLines(path)
         .Select(line => line.Split('#')[0].Trim())
         .Where(line => line.Length > 0)
         .Select(line => double.Parse(line, CultureInfo.InvariantCulture))
         .ToArray();

      /// <summary>
      /// The top view of a 10 x 8 x 3 m room with 3 x 2 of the luminaires, arranged and calculated
      /// as in the utilization command.
      /// </summary>
      private static IChart RoomViewChart(IPhotometryData data) {
         // Room sizes are in metres: 10 long, 8 wide, 3 high.
         var roomParams = AnalyticsModule.CreateRoomParameters();
         roomParams.Length = 10;
         roomParams.Width = 8;
         roomParams.Height = 3;
         var fieldParams = AnalyticsModule.CreateFieldArrangementParameters(roomParams);
         // The luminaire sizes are divided by 1000 to match the room's metres; for example, a
         // length of 1200 becomes 1.2.
         fieldParams.LumLength = data.LuminaireLength / 1000;
         fieldParams.LumWidth = data.LuminaireWidth / 1000;
         fieldParams.LumHeight = data.LuminaireHeight / 1000;
         // Room, arrangement and calculation each return a result-or-error that Case unpacks. An
         // error at any of the three steps throws InvalidOperationException carrying that error,
         // so no partial chart is returned. The arrangement is 3 by 2 luminaires.
         return AnalyticsModule.CreateRoom(roomParams).Case(
            room => AnalyticsModule.CreateFieldArrangement(fieldParams, 3, 2).Case(
               field => AnalyticsModule.CreateUtilizationCalculator(room, field, data).GetIlluminanceForExistingArrangement(0.8).Case(
                  result => ChartsModule.Charts.CreateViewChart(room, result, data, ChartsModule.ChartSettings.CreateForViewChart()),
                  error => throw new InvalidOperationException(error)),
               error => throw new InvalidOperationException(error)),
            error => throw new InvalidOperationException(error));
      }

      // The glare example: one luminaire of the file mounted 8 m high at (0, 0), aimed down,
      // observers with their eyes 1.5 m above the ground. Glare ratings after CIE 112 for 24
      // viewing directions (every 15°, line of sight 2° below the horizontal):
      // GR = 27 + 24 log10(Lvl / Lve^0.9), Lvl = 10 Σ E_eye / θ² (θ in degrees, the angle between
      // line of sight and luminaire, at least 1.5°), Lve = 0.035 ρ Eav / π with ρ = 0.2 and Eav the
      // mean horizontal illuminance of the 20 x 20 m square below the luminaire.
      private const double GlareMountingHeight = 8;
      private const double GlareEyeHeight = 1.5;

      private static IChart GlarePointChart(IPhotometryData data) {
         // A single observer 6 m along x from the point below the luminaire.
         var observer = GlareObserver(data, 6, 0);
         var settings = ChartsModule.ChartSettings.CreateGlareRatingPointChartSettings(observer, 600, 0, 0);
         return ChartsModule.Charts.CreateGlareRatingPointChart(settings);
      }

      private static IChart GlareGridChart(IPhotometryData data) {
         var observers = new List<IGlareRatingObserverData>();
         // A 3 x 3 grid of observers at x and y in {-10, 0, 10}, added row by row; for example,
         // row 0, column 2 is (10, -10). The centre observer at (0, 0) stands directly below the
         // luminaire. Its line to the luminaire points straight up, so every sight direction 2°
         // below the horizontal has cosTheta < 0, and all its ratings are 0.
         for (var row = 0; row < 3; row++) {
            for (var column = 0; column < 3; column++) {
               observers.Add(GlareObserver(data, -10 + 10 * column, -10 + 10 * row));
            }
         }
         var settings = ChartsModule.ChartSettings.CreateGlareRatingGridChartSettings(observers, 3, 3, 0, 0, true, true, 0, 900, 0, 0);
         return ChartsModule.Charts.CreateGlareRatingGridChart(settings);
      }

      /// <summary>
      /// Intensity gives the candela value toward a direction from the luminaire, with gamma 0
      /// straight down and C measured from +x into [0, 360). For example, (0, 0, -8) gives gamma 0,
      /// (8, 0, -8) gives gamma 45° at C 0, and (0, -1, -8) gives C 270. The factor turns the
      /// stored values into candela.
      /// </summary>
      private static IGlareRatingObserverData GlareObserver(IPhotometryData data, double x, double y) {
         var factor = data.Calculations.GetIntensityFactor();
         double Intensity(double dx, double dy, double dz) {
            var distance = Math.Sqrt(dx * dx + dy * dy + dz * dz);
            var gamma = Math.Acos(-dz / distance).ToDegree();
            var c = (Math.Atan2(dy, dx).ToDegree() + 360) % 360;
            return data.Calculations.GetIntensity(InterpolationType.Linear, c, gamma) * factor;
         }

         // Mean horizontal illuminance on the ground below the luminaire (1 m grid).
         var illuminances = new List<double>();
         for (var gx = -9.5; gx < 10; gx++) {
            for (var gy = -9.5; gy < 10; gy++) {
               var d2 = gx * gx + gy * gy + GlareMountingHeight * GlareMountingHeight;
               illuminances.Add(Intensity(gx, gy, -GlareMountingHeight) * GlareMountingHeight / Math.Sqrt(d2) / d2);
            }
         }
         // For example, a mean of 10 lx gives Lve = 0.035 · 0.2 · 10 / π ≈ 0.0223.
         var lve = 0.035 * 0.2 * illuminances.Average() / Math.PI;

         // From the eye to the luminaire.
         var toLuminaire = new Vector3D(-x, -y, GlareMountingHeight - GlareEyeHeight);
         var distanceToLuminaire = toLuminaire.GetLength();
         // The intensity toward the eye uses the reverse vector, from luminaire to eye. It does
         // not depend on the viewing direction, so it is computed once outside the loop.
         var eyeIntensity = Intensity(x, y, GlareEyeHeight - GlareMountingHeight);
         var values = new List<double>();
         var directions = new List<double>();
         for (var step = 0; step < 24; step++) {
            var azimuth = step * 15.0.ToRadian();
            var decline = -2.0.ToRadian();
            var sight = new Vector3D(Math.Cos(azimuth) * Math.Cos(decline), Math.Sin(azimuth) * Math.Cos(decline), Math.Sin(decline));
            // The sight vector has unit length, so its dot product with toLuminaire, divided by
            // the distance, is cos θ. For the observer at (6, 0) looking at azimuth 180°, cos θ ≈
            // 5.77 / 8.85 ≈ 0.652, so θ ≈ 49.3°.
            var cosTheta = sight * toLuminaire / distanceToLuminaire;
            // The cosine is clamped to [-1, 1] so that rounding cannot push it outside the domain
            // of Acos. θ is then held at 1.5° or more, as the formula above requires.
            var theta = Math.Max(Math.Acos(Math.Max(-1, Math.Min(1, cosTheta))).ToDegree(), 1.5);
            var eye = cosTheta > 0 ? eyeIntensity * cosTheta / (distanceToLuminaire * distanceToLuminaire) : 0;
            var lvl = 10 * eye / (theta * theta);
            // When lvl or lve is 0, for example with the luminaire behind the observer, the rating
            // is set to 0 instead of taking a logarithm of zero.
            values.Add(lvl > 0 && lve > 0 ? 27 + 24 * Math.Log10(lvl / Math.Pow(lve, 0.9)) : 0);
            directions.Add(azimuth);
         }

         var observer = ChartsModule.ChartSettings.CreateGlareRatingObserverData();
         // Directions are stored in radians. IndexOf(Max) marks the first of equal maxima, and the
         // printed line below uses the same index.
         observer.GlareRatingCalcResult = ChartsModule.ChartSettings.CreateGlareRatingCalcResult(values, directions, values.IndexOf(values.Max()));
         observer.IsValid = true;
         Console.WriteLine(Invariant($"Observer ({x:F0}, {y:F0}) m:  GR max {values.Max():F1} at {directions[values.IndexOf(values.Max())].ToDegree():F0}°"));
         return observer;
      }
   }
}
