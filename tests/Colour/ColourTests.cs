/*
 * Checks the colour calculations on spectra of standard illuminants from the example data.
 * Spectrum reads a two-column file into a spectrum; Cie15 runs the CIE 15 chain from XYZ through
 * 1960 UCS coordinates and CCT to the colour rendering results and returns x, y, CCT and Ra. The
 * tests compare these and TM-30 gamut and fidelity with expected values inside set tolerances, and
 * confirm the CIE tables read the same under a culture that writes a decimal comma.
 */
using System.Globalization;
using Dial.PhotometrySuite.Core.BaseFormat;
using Dial.PhotometrySuite.Core.Public;
using Xunit;
using CoreModule = Dial.PhotometrySuite.Core.Module;

namespace Tests.Colour {
   public class ColourTests {
      /// <summary>Reads a two-column spectrum of example/data onto the 1 nm grid, as the colour command does.</summary>
      private static ISpectrumImmutable Spectrum(string name) {
         // Comment lines starting with "#" are skipped; values are tab-separated and parsed with
         // the invariant culture, so a comma culture does not change them.
         var rows = File.ReadAllLines(TestData.PathOf(name)).Where(l => !l.StartsWith("#"))
            .Select(l => l.Split('\t').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray()).ToArray();
         return new Spectrum(rows.Select(r => r[0]).ToArray(), rows.Select(r => r[1]).ToArray());
      }

      private static (double X, double Y, double Cct, double Ra) Cie15(string name) {
         var spectrum = Spectrum(name);
         var calc = CoreModule.CreateCie15Calculator(spectrum.Wavelengths, spectrum.EmissionValues);
         // The order matters: uv is derived from xyz, the CCT from uv, the rendering calculation
         // needs all three, and Ra can only be read after DoCriCalculations.
         var xyz = calc.GetCie1931XyzCoordinates();
         var uv = calc.GetCie1960UcsCoordinates(xyz);
         calc.TryGetCieCctValue(uv, out var cct);
         calc.DoCriCalculations(cct, uv, xyz);
         calc.TryGetCieRa8Value(out var ra);
         return (xyz.X, xyz.Y, cct, ra);
      }

      [Theory]
      [InlineData("illuminant-a.txt", 0.4476, 0.4074, 2856, 100)]
      [InlineData("cie-d65.txt", 0.3127, 0.3290, 6504, 100)]
      [InlineData("cie-f2.txt", 0.3721, 0.3751, 4230, 64)]
      public void A_cie_illuminant_gives_its_published_colour_values(string name, double x, double y, double cct, double ra) {
         var result = Cie15(name);
         // Chromaticity must match to 3 decimal places, the CCT within ±10 K, and Ra within ±0.5.
         Assert.Equal(x, result.X, 3);
         Assert.Equal(y, result.Y, 3);
         Assert.InRange(result.Cct, cct - 10, cct + 10);
         Assert.InRange(result.Ra, ra - 0.5, ra + 0.5);
      }

      [Fact]
      public void Tm30_gives_full_fidelity_for_a_planckian_source_and_the_published_gamut_of_f2() {
         // Rg must lie within ±1 of 100 for illuminant A and of 86 for F2; the fidelity Rf is
         // checked, within 99.5 to 100.5, only for the case with Rg 100.
         foreach (var (name, cct, rg) in new[] { ("illuminant-a.txt", 2856.0, 100.0), ("cie-f2.txt", 4225.0, 86.0) }) {
            var spectrum = Spectrum(name);
            var calc = CoreModule.CreateTm30Calculator(spectrum.Wavelengths, spectrum.EmissionValues);
            // The CCT is given directly instead of being computed from the spectrum.
            calc.DoColourRenditionCalculation(cct);
            calc.TryGetRgValue(out var gamut);
            Assert.InRange(gamut, rg - 1, rg + 1);
            if (rg == 100) {
               calc.TryGetRfValue(out var fidelity);
               Assert.InRange(fidelity, 99.5, 100.5);
            }
         }
      }

      [Fact]
      public void The_colour_tables_read_the_same_on_a_comma_culture() {
         var culture = Thread.CurrentThread.CurrentCulture;
         // Index 180 of the Y table is read first under the test's starting culture.
         var y560 = CieStandards.Y[180];
         Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
         try {
            // Running the static constructor again re-reads the tables under "de-DE"; the entry
            // must come out unchanged.
            typeof(CieStandards).TypeInitializer.Invoke(null, null);
            Assert.Equal(y560, CieStandards.Y[180]);
         }
         finally {
            Thread.CurrentThread.CurrentCulture = culture;
            // The culture is restored and the tables rebuilt under it, so later tests see the same
            // tables whether this test passes or fails.
            typeof(CieStandards).TypeInitializer.Invoke(null, null);
         }
      }
   }
}
