/*
 * Creates PDF data sheets from luminaires saved in a fresh template database and reads page 1 back
 * with PdfPig to check its words. Each test gets a temporary folder holding the database and the
 * output files. The constructor opens a DbaConnectionScope on that database, and Dispose closes
 * the scope before deleting the folder. Luminaire saves an article and loads it again, so sheets
 * are made from what the database returns. Text joins the page's words with spaces, and assertions
 * look for substrings of that line.
 */
using Dial.Infrastructure.Logging.Impl;
using PdfDocument.Model;
using PdfDocument.StructureArticle;
using Structure;
using StructureEnums;
using Xunit;
using File = System.IO.File;
using PdfPigDocument = UglyToad.PdfPig.PdfDocument;
using Translations = Dial.PlugInComponents.Translations.Translations;

namespace Tests.Pdf {
   /// <summary>Data sheets of 020 over 003, rendered by the Stimulsoft stand-in and read back with PdfPig.</summary>
   public sealed class PdfTests : IDisposable {
      /// <summary>
      /// A GUID in the folder name keeps test instances apart, and Dispose deletes the folder with
      /// everything in it.
      /// </summary>
      private readonly string _folder = Path.Combine(Path.GetTempPath(), "pdf-tests-" + Guid.NewGuid().ToString("N"));
      private readonly DbaConnectionScope _scope;

      public PdfTests() {
         Directory.CreateDirectory(_folder);
         var database = Path.Combine(_folder, "Catalogue.dxb");
         Helper.CreateNewDatabaseFromTemplate(database, false);
         _scope = new DbaConnectionScope(new DBA(database));
      }

      public void Dispose() {
         _scope.Dispose();
         Directory.Delete(_folder, true);
      }

      [Fact]
      public void The_sheet_of_a_database_luminaire_holds_its_name_number_equipment_and_curve() {
         var creator = new PdfCreator(_scope.Dba, new PdfManufacturerInfo { ManufacturerName = "Example Lighting Ltd" }, new DevNullLogger("pdf"));
         var text = Text(Create(creator, Luminaire("LED 2000")));

         // The size text matches the data item's 0.6, 0.6 and 0.1 m, and the power, flux and
         // colour temperature match the saved lamp data.
         foreach (var expected in new[] { "Downlight 200", "DL-200", "600x600x100 mm", "1x LED 2000", "20W", "2000lm", "3000K", "cd/klm", "Example Lighting Ltd", "Unlicensed" }) {
            Assert.Contains(expected, text);
         }
      }

      [Fact]
      public void More_than_ten_equipments_end_in_the_overflow_line() {
         var text = Text(Create(Creator(), Luminaire(Enumerable.Range(1, 12).Select(i => $"Lamp {i}").ToArray())));

         // Twelve lamps, each in its own light-emitting object, yet only nine "1x Lamp" lines
         // appear before "..." and the overflow text.
         Assert.Equal(9, text.Split(new[] { "1x Lamp" }, StringSplitOptions.None).Length - 1);
         Assert.Contains("...", text);
         Assert.Contains(Translations.LuminaireHasMoreEquipment, text);
      }

      [Fact]
      public void Twelve_equipment_lines_of_an_article_sheet_end_in_the_overflow_line_after_nine() {
         var article = new PdfArticle { Name = "Panel", Equipment = Enumerable.Range(1, 12).Select(i => new PdfEquipment { Name = $"Lamp{i}" }).ToList() };
         var path = Path.Combine(_folder, "article.pdf");
         using (var document = new PdfDocument.PdfDocument(new DevNullLogger("pdf"))) {
            document.CreatePdfAndSaveToFile(article, new PdfManufacturerInfo(), path, null, 0);
         }

         var text = Text(path);
         // Words starting with "Lamp" are counted, so nine of the twelve equipment names must
         // appear, followed by "...".
         Assert.Equal(9, text.Split(' ').Count(w => w.StartsWith("Lamp")));
         Assert.Contains("...", text);
      }

      [Fact]
      public void The_font_follows_the_language_unless_one_is_set() {
         var article = Luminaire("LED");
         // Font reads the font of the first letter of the word "Downlight" on the sheet made for
         // the given language.
         string Font(PdfCreator creator, int langId) => PdfFile(Create(creator, article, langId), page => page.GetWords().First(w => w.Text == "Downlight").Letters[0].FontName);

         // Language 1033 gives a Liberation Sans font and 1049 a DejaVu Sans one.
         Assert.Contains("LiberationSans", Font(Creator(), 1033));
         Assert.Contains("DejaVuSans", Font(Creator(), 1049));
         var custom = Creator();
         // Setting Font overrides the choice for 1049.
         custom.Font = "DejaVu Serif";
         Assert.Contains("DejaVuSerif", Font(custom, 1049));
      }

      [Fact]
      public void A_missing_group_is_left_empty_and_a_second_sheet_fails_on_the_disposed_document() {
         var creator = Creator();
         var article = Luminaire("LED 2000");
         var path = Path.Combine(_folder, "group.pdf");
         // The three-argument CreatePdf still writes a sheet for an article with no group.
         creator.CreatePdf(article, 0, path);

         var text = Text(path);
         Assert.Contains("cd/klm", text);
         Assert.Contains("1x LED 2000", text);
         // After that first call the creator's document is disposed, so a second call throws.
         Assert.Throws<ObjectDisposedException>(() => creator.CreatePdf(article, 0, path, false, false));
      }

      [Fact]
      public void A_luminaire_without_a_light_emitting_object_gives_no_sheet() {
         var path = Path.Combine(_folder, "no-leo.pdf");

         // With no lamp names, Luminaire saves an article with no light-emitting object, and
         // CreatePdf throws before any file is written.
         Assert.Throws<InvalidOperationException>(() => Creator().CreatePdf(Luminaire(), 0, path));
         Assert.False(File.Exists(path));
      }

      /// <summary>
      /// A creator with empty manufacturer info and a logger that discards its output.
      /// </summary>
      private PdfCreator Creator() => new(_scope.Dba, new PdfManufacturerInfo(), new DevNullLogger("pdf"));

      private string Create(PdfCreator creator, Article article, int langId = 0) {
         // A GUID file name gives each sheet its own file, so several sheets in one test don't
         // overwrite each other.
         var path = Path.Combine(_folder, Guid.NewGuid().ToString("N") + ".pdf");
         creator.CreatePdf(article, langId, path, false, false);
         return path;
      }

      /// <summary>
      /// The PdfPig document is disposed once read returns, so read must return plain values rather
      /// than page objects that need it open.
      /// </summary>
      private static T PdfFile<T>(string path, Func<UglyToad.PdfPig.Content.Page, T> read) {
         using var document = PdfPigDocument.Open(path);
         return read(document.GetPage(1));
      }

      private static string Text(string path) => PdfFile(path, page => string.Join(" ", page.GetWords().Select(w => w.Text)));

      /// <summary>
      /// A saved luminaire of one data item with a picture and one light-emitting object per lamp
      /// name, built as example/Database.cs builds it, loaded back.
      /// </summary>
      private Article Luminaire(params string[] lampNames) {
         var article = new Article { InternalIdentifier = "DL-200", Manufacturer = "Example Lighting Ltd" };
         article.SetNumber(0, "DL-200");
         article.SetName(0, "Downlight 200");
         article.Picture = new Structure.File("pdf-picture.png", File.ReadAllBytes(TestData.PathOf("pdf-picture.png")));
         article.Geometries.Add(new Geometry { NodeSubType = (int)GeometrySubType.DataItem, SizeX = 0.6, SizeY = 0.6, SizeZ = 0.1 });
         foreach (var name in lampNames) {
            var lamp = new LampGeometry { LampData = new LampDataObj { Flux = 2000, Power = 20, ColorTemperature = "3000k" } };
            lamp.LangDepInfos.Add(new LanguageDependentInformation { DialDefined = 1, InformationTypeID = (int)LanguageDependentInfoTypes.Name, LangID = 0, Content = name });
            // Each lamp is saved first so it has an ID before it is linked into its lamp set.
            lamp.ID = _scope.Dba.SaveLamp(lamp, true);
            lamp.LinkOnly = true;
            var lampSet = new GeometryCombi();
            lampSet.Geometries.Add(new Equipment(-1, 1, 20));
            lampSet.Geometries.Add(lamp);
            var leo = new GeometryCombi();
            leo.Geometries.Add(new PhotometricGeometry { SizeX = 0.5, SizeY = 0.5, LDC = new Structure.File("downlight.ldt", File.ReadAllBytes(TestData.PathOf("downlight.ldt"))) });
            leo.GeometryCombis.Add(lampSet);
            article.GeometryCombis.Add(leo);
         }
         // Saving and loading through the same DBA means sheets are made from the stored form of
         // the article.
         return _scope.Dba.GetLuminaireUsingFileCache(_scope.Dba.SaveSimpleLuminaire(article, forceRefresh: true));
      }
   }
}
