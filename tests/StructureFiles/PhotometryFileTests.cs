/*
 * Tests the photometry side of the shared luminaire database. It covers LDT export and
 * PhotometryModifier's relative-to-absolute conversion and intensity-table correction. It also
 * covers turning a photometry about C0–C180, marking the stored LDC as absolute and rendering LDC
 * pictures. Fluxes are compared through TestData.Parse's integrated sum rather than bytes, to one
 * decimal or whole units. Downlight and Garbage build a new File on every access.
 */
using System.Drawing;
using System.Globalization;
using System.Text;
using Dial.PhotometrySuite.Gfx.Factory;
using Structure;
using Structure.PhotometryCorrection.Implementation;
using Xunit;
using ChartsModule = Dial.PhotometrySuite.Charts.Module;
using File = System.IO.File;
using StructureFile = Structure.File;
using StructurePhotometry = Structure.Photometry;

namespace Tests.StructureFiles {
   /// <summary>The photometry files of a luminaire: LDT export, corrections, the absolute indicator and the LDC picture.</summary>
   public sealed class PhotometryFileTests : LuminaireDatabase {
      /// <summary>
      /// A property, not a field: each access reads the file again and gives a new instance, which
      /// the LDC replacement test relies on.
      /// </summary>
      private static StructureFile Downlight => new("downlight.ldt", File.ReadAllBytes(TestData.PathOf("downlight.ldt")));

      /// <summary>
      /// Content that is no photometry at all, for the refusal paths.
      /// </summary>
      private static StructureFile Garbage => new("x.ldt", Encoding.ASCII.GetBytes("not a photometry"));

      private static double Flux(StructureFile file) => TestData.Parse(file.BinaryContent).Calculations.IntegratedFluxes.Sum;

      [Fact]
      public void The_exported_ldt_carries_the_luminaire_names_sizes_and_lamp_into_the_folder() {
         var folder = Path.Combine(Folder, "ldt");
         Directory.CreateDirectory(folder);

         // ExportLDT returns 1 for this one luminaire and the folder then holds a single file
         // starting with the article number.
         Assert.Equal(1, Helper.ExportLDT(Luminaire(), 0, folder, "Example Lighting Ltd"));

         var lines = File.ReadAllLines(Assert.Single(Directory.GetFiles(folder, "DL-200-*.ldt")));
         // Fixes where the exporter writes the texts: manufacturer first, then name and number at
         // indices 8 and 9.
         Assert.Equal(new[] { "Example Lighting Ltd", "Downlight 200", "DL-200" }, new[] { lines[0], lines[8], lines[9] });
         // Sizes in millimetres at indices 12 to 15: 600 and 100 from the 0.6 m and 0.1 m data
         // item, 500 from the 0.5 m photometric geometry.
         Assert.Equal(new[] { "600", "0", "100", "500" }, lines.Skip(12).Take(4));
         // From index 25 the lamp set follows, with the lamp name, its 2000 flux and its 3000
         // colour text.
         Assert.Equal(new[] { "1", "1", "LED module 830", "2000", "3000" }, lines.Skip(25).Take(5));
      }

      [Fact]
      public void An_ldt_corrected_to_absolute_keeps_its_flux_and_needs_no_i_table_correction() {
         var modifier = new PhotometryModifier();

         Assert.True(modifier.TryConvertRelativeToAbsolute(Downlight, out var absolute));

         // The source file is left relative; only the output is absolute, with the same integrated
         // flux.
         Assert.False(modifier.IsAbsolutePhotometry(Downlight));
         Assert.True(modifier.IsAbsolutePhotometry(absolute));
         Assert.Equal(Flux(Downlight), Flux(absolute), 1);
         Assert.False(modifier.IsCorrectionOfITablesInAbsolutePhotometryNecessary(absolute));
         // No correction being needed, the Try method returns false, yet the file it gives has the
         // same flux.
         Assert.False(modifier.TryCorrectITablesInAbsolutePhotometryFile(absolute, out var corrected));
         Assert.Equal(Flux(absolute), Flux(corrected), 1);
      }

      [Fact]
      public void Relative_to_absolute_with_a_tolerance_refuses_a_light_output_ratio_outside_it() {
         var modifier = new PhotometryModifier();

         // With tolerance 11 the conversion is refused and with 12 accepted, so this file's light
         // output ratio deviation lies between the two; 0 refuses it too.
         Assert.False(modifier.TryConvertRelativeToAbsolute(Downlight, out var refused, 11));
         Assert.Null(refused);
         Assert.True(modifier.TryConvertRelativeToAbsolute(Downlight, out _, 12));
         Assert.False(modifier.TryConvertRelativeToAbsolute(Downlight, out _, 0));
         // Unreadable content is refused with a null output even at a tolerance that accepts the
         // downlight.
         Assert.False(modifier.TryConvertRelativeToAbsolute(Garbage, out var unread, 12));
         Assert.Null(unread);
      }

      [Fact]
      public void An_absolute_file_whose_intensities_miss_its_flux_is_scaled_to_it() {
         new PhotometryModifier().TryConvertRelativeToAbsolute(Downlight, out var absolute);
         // The text is split on '\n' and joined back with '\n', so the line layout survives the
         // edit.
         var lines = Encoding.UTF8.GetString(absolute.BinaryContent).Split('\n');
         // The intensities follow the 42 header lines, 24 C and 37 G angles.
         var scaled = lines.Take(103).Concat(lines.Skip(103).Select(l => double.TryParse(l, NumberStyles.Float, CultureInfo.InvariantCulture, out var i) ? (i * 1.1).ToString(CultureInfo.InvariantCulture) : l));
         var wrong = new StructureFile("wrong.ldt", Encoding.UTF8.GetBytes(string.Join("\n", scaled)));
         var modifier = new PhotometryModifier();

         Assert.True(modifier.IsCorrectionOfITablesInAbsolutePhotometryNecessary(wrong));
         Assert.True(modifier.TryCorrectITablesInAbsolutePhotometryFile(wrong, out var corrected));
         // The scaled file integrates to 1.1 times the stated flux, and the correction brings it
         // back to the absolute file's flux.
         Assert.Equal(1.1 * Flux(absolute), Flux(wrong), 1);
         Assert.Equal(Flux(absolute), Flux(corrected), 1);
      }

      [Fact]
      public void Turning_a_photometry_about_c0_c180_swaps_its_upward_and_downward_flux() {
         var working = new WorkingPhotometricObject(File.ReadAllBytes(TestData.PathOf("asymmetric.ldt")));
         var before = TestData.Parse("asymmetric.ldt");

         working.Rotate180AroundC0C180();
         var after = TestData.Parse(working.GetPhotometry(true, "turned.ldt"));

         // Turning about C0–C180 swaps the upward and downward halves, so a downward fraction of
         // 0.8 becomes 0.2, while the total flux stays equal to whole units.
         Assert.Equal(1 - before.DownwardFluxFraction, after.DownwardFluxFraction, 3);
         Assert.Equal(before.Calculations.IntegratedFluxes.Sum, after.Calculations.IntegratedFluxes.Sum, 0);
      }

      [Fact]
      public void The_absolute_indicator_makes_the_luminaire_file_absolute_and_keeps_the_relative_original() {
         var ldc = Luminaire().GeometryCombis[0].Geometries.OfType<PhotometricGeometry>().Single().LDC;

         // The change goes through Dba, so the check below reads a second fresh copy to see what
         // was saved.
         StructurePhotometry.SetAbsoluteLdtIndicator(ldc, Dba);

         var marked = Luminaire().GeometryCombis[0].Geometries.OfType<PhotometricGeometry>().Single().LDC;
         // The saved file carries an "_abs" name and absolute content.
         Assert.Equal("downlight_abs.ldt", marked.FileName);
         Assert.True(StructurePhotometry.IsAbsolutePhotometry(marked.BinaryContent));
         // The stored original is found by joining file names with their contents; under its old
         // label its bytes must equal the untouched downlight.ldt.
         using var files = Dba.ExecuteDBQuery("SELECT FileName.Label, FileContent.BinaryContent FROM FileName INNER JOIN FileContent ON FileName.FileContentID = FileContent.ID");
         Assert.Equal(Downlight.BinaryContent, files.Rows.Cast<System.Data.DataRow>().Single(r => (string)r["Label"] == "downlight.ldt")["BinaryContent"]);
         // A name that isn't .ldt is refused with ArgumentException even with LDT content;
         // unreadable content throws some exception.
         Assert.Throws<ArgumentException>(() => StructurePhotometry.SetAbsoluteLdtIndicator(new StructureFile("x.ies", ldc.BinaryContent), Dba));
         Assert.ThrowsAny<Exception>(() => StructurePhotometry.SetAbsoluteLdtIndicator(Garbage, Dba));
      }

      [Fact]
      public void A_replaced_ldc_is_found_again_and_a_removed_one_is_gone() {
         var geometry = new PhotometricGeometry { LDC = Downlight };
         var replacement = Downlight;

         geometry.LDC = replacement;
         // The property must return the very instance assigned, not a copy of an equal file.
         Assert.Same(replacement, geometry.LDC);
         geometry.LDC = null;
         Assert.Null(geometry.LDC);
      }

      [Fact]
      public void The_ldc_picture_and_the_preview_have_the_asked_sizes() {
         // The polar settings are static and are set before either image is drawn.
         StructurePhotometry.PolarLdcSettings = ChartsModule.ChartSettings.CreateForPolarLdc();

         using var picture = new StructurePhotometry(Downlight.BinaryContent).GetPictureAsImage(300, GfxFormat.Png);
         using var preview = Helper.GetLdcImage(Downlight.BinaryContent, 200);

         // Both images are square, 300 and 200 pixels wide as asked.
         Assert.Equal(new Size(300, 300), picture.Size);
         Assert.Equal(new Size(200, 200), preview.Size);
      }
   }
}
