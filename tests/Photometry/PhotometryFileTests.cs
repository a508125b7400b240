/*
 * Checks the photometry parser and exporters on the sample files and on small LDT files built
 * here. The round trip writes a parsed file out as LDT and as IES and parses both again. Other
 * tests build LDT bytes for each Eulumdat symmetry, feed broken input that must raise a
 * ParserException, and compare a sample's flux and beam angle with known values. Each test reads
 * its data through TestData.Parse, from a file name or from raw bytes.
 */
using System.Text;
using Dial.PhotometrySuite.Core.Public;
using Dial.PhotometrySuite.Import.Public;
using Xunit;
using ExportModule = Dial.PhotometrySuite.Export.Module;

namespace Tests.Photometry {
   public class PhotometryFileTests {
      [Theory]
      [InlineData("downlight.ldt")]
      [InlineData("linear.ies")]
      public void A_file_written_as_ldt_and_as_ies_reads_back_with_the_same_values(string name) {
         // The sample is parsed once, then exported to both formats as ASCII and parsed again, so
         // each copy went through a writer and the parser.
         var data = TestData.Parse(name);
         var ldt = TestData.Parse(ExportModule.CreateLdtExport().ExportAsByteArray(data, Encoding.ASCII));
         var ies = TestData.Parse(ExportModule.CreateIesExport().ExportAsByteArray(data, Encoding.ASCII));

         foreach (var again in new[] { ldt, ies }) {
            // The last argument of xUnit's Assert.Equal for doubles is a count of decimal places,
            // so values only need to agree once rounded to one decimal.
            Assert.Equal(data.Calculations.IntegratedFluxes.Sum, again.Calculations.IntegratedFluxes.Sum, 1);
            Assert.Equal(data.Calculations.GetMaxIntensity(), again.Calculations.GetMaxIntensity(), 1);
            Assert.Equal(data.Calculations.GetIntensity(InterpolationType.Linear, 30, 45),
               again.Calculations.GetIntensity(InterpolationType.Linear, 30, 45), 1);
         }
      }

      /// <summary>An LDT with four C planes (0, 90, 180, 270) and G 0, 45, 90, holding the planes the symmetry stores.</summary>
      private static byte[] Ldt(int symmetry, params double[][] planes) {
         // As in the Eulumdat layout, the third line is the symmetry, followed by the C-plane
         // count and spacing (4 planes, 90°) and the gamma count and spacing (3 angles, 45°); the
         // other header lines fill the fixed fields with plain values.
         var lines = new List<string> { "Test", "1", symmetry.ToString(), "4", "90", "3", "45", "r", "name", "number", "file", "date",
            "100", "100", "50", "80", "80", "0", "0", "0", "0", "100", "100", "1", "0", "1", "1", "LED", "1000", "3000", "80", "10" };
         // These ten lines fill the Eulumdat direct-ratio values.
         lines.AddRange(Enumerable.Repeat("0.5", 10));
         lines.AddRange(new[] { "0", "90", "180", "270", "0", "45", "90" });
         // Invariant culture makes decimals print with a point whatever culture the test machine
         // uses.
         lines.AddRange(planes.SelectMany(p => p).Select(v => v.ToString(System.Globalization.CultureInfo.InvariantCulture)));
         // Lines end in CR LF, and the last line is followed by one as well.
         return Encoding.ASCII.GetBytes(string.Join("\r\n", lines) + "\r\n");
      }

      [Fact]
      public void Every_eulumdat_symmetry_expands_to_the_full_c_range() {
         // Each array holds intensities at G 0, 45 and 90, so index 1 is the 45° value, for
         // example 200 for b.
         double[] a = { 300, 200, 100 }, b = { 280, 150, 50 }, c = { 260, 120, 20 }, d = { 240, 90, 10 };
         // Expected lists the planes C 0, 90, 180 and 270 in that order; for symmetry 2 the stored
         // a, b, c cover C 0 to 180, and C 270 takes b from C 90.
         var cases = new (int Symmetry, double[][] Stored, double[][] Expected)[] {
            (0, new[] { a, b, c, d }, new[] { a, b, c, d }),
            (1, new[] { a }, new[] { a, a, a, a }),
            (2, new[] { a, b, c }, new[] { a, b, c, b }),
            (3, new[] { b, c, d }, new[] { c, d, c, b }),
            (4, new[] { a, b }, new[] { a, b, a, b }),
         };
         foreach (var (symmetry, stored, expected) in cases) {
            var calc = TestData.Parse(Ldt(symmetry, stored)).Calculations;
            for (var plane = 0; plane < 4; plane++) {
               // Plane index times 90 gives the C angle, so the check at plane 3 for symmetry 4
               // asks C 270 and expects b's 150.
               Assert.Equal(expected[plane][1], calc.GetIntensity(InterpolationType.Linear, plane * 90, 45, true), 6);
            }
         }
      }

      /// <summary>
      /// The first content stops after three lines, the second has 7 in the symmetry line, outside
      /// the 0 to 4 the previous test covers, and the IES has an x where its lamp line needs a
      /// number.
      /// </summary>
      [Theory]
      [InlineData("Example\r\n1\r\n1\r\n")]
      [InlineData("Example\r\n1\r\n7\r\n24\r\n15\r\n37\r\n5\r\n")]
      [InlineData("IESNA:LM-63-2002\r\nTILT=NONE\r\n1 1000 1 x 1 1 2 0 0 0\r\n")]
      public void A_broken_file_gives_a_parser_exception(string content) {
         Assert.Throws<ParserException>(() => TestData.Parse(Encoding.ASCII.GetBytes(content)));
      }

      [Fact]
      public void A_cosine_spot_has_its_known_flux_and_beam_angle() {
         var data = TestData.Parse("spot-40.ldt");
         // The boolean from TryGetBeamAngleForCPlane is not checked; with a precision of 0, any
         // angle that rounds to 40 passes.
         data.Calculations.TryGetBeamAngleForCPlane(0, out var beam);
         // The accepted range is 900 lm plus or minus 9, which is one percent either way.
         Assert.Equal(40, beam, 0);
         // The intensities are 0.9 of a cos^n distribution of 1000 lm, integrated over 5° steps.
         Assert.InRange(data.Calculations.IntegratedFluxes.Sum, 891, 909);
      }
   }
}
