/*
 * Turns luminaire articles into export models through Importer.Parse and checks the paths,
 * headers, case geometry, rotation, photometry bytes and lamp sets of the models it returns. Most
 * articles are built in memory by Luminaire: a 600 x 600 x 100 mm cuboid with one light-emitting
 * object and one lamp set per lamp name. One test first saves such an article to a database made
 * from a template and reads it back before parsing. Another drives LightSourceHandler directly to
 * show which photometry wins. Every test class instance makes its own temporary folder and removes
 * it in Dispose.
 */
using System.Text;
using Dial.FilepathGenerator.GenerationPattern;
using Dial.PhotometryExport.Import.Structure;
using Dial.PhotometryExport.Import.Structure.Handlers;
using Dial.PhotometryExport.Model.Enumerations;
using Structure;
using StructureEnums;
using Xunit;
using File = System.IO.File;

namespace Tests.PhotometryExport {
   /// <summary>Export models (011) of database and in-memory luminaires, as the export dialog's host would ask for them.</summary>
   public sealed class PhotometryExportTests : IDisposable {
      /// <summary>
      /// xUnit builds a new instance for each test, so each test gets a separate folder, named with
      /// a 32-digit hex GUID.
      /// </summary>
      private readonly string _folder = Path.Combine(Path.GetTempPath(), "photometry-export-" + Guid.NewGuid().ToString("N"));
      private readonly Importer _importer = new();

      public PhotometryExportTests() => Directory.CreateDirectory(_folder);

      /// <summary>
      /// The recursive delete removes the database and anything else a test put in the folder.
      /// </summary>
      public void Dispose() => Directory.Delete(_folder, true);

      [Fact]
      public void A_database_luminaire_gives_one_model_per_format_with_its_headers_lamp_set_geometry_and_photometry() {
         var database = Path.Combine(_folder, "Catalogue.dxb");
         Helper.CreateNewDatabaseFromTemplate(database, false);
         var ldt = File.ReadAllBytes(TestData.PathOf("downlight.ldt"));
         Article article;
         // The lamp is saved first so that it has a database ID when the luminaire is saved, and
         // the article is then read back from the database, so Parse sees the stored form; the
         // scope closes before parsing.
         using (var scope = new DbaConnectionScope(new DBA(database))) {
            var luminaire = Luminaire("DL-200", ldt, null, "LED 830");
            var lamp = luminaire.GeometryCombis[0].GeometryCombis[0].Geometries.OfType<LampGeometry>().Single();
            lamp.ID = scope.Dba.SaveLamp(lamp, true);
            lamp.LinkOnly = true;
            article = scope.Dba.GetLuminaireUsingFileCache(scope.Dba.SaveSimpleLuminaire(luminaire, forceRefresh: true));
         }

         // The pattern fills in the article number and the lamp flux, giving DL-200_2000lm in the
         // folder, and 15 is the rotation expected as G0Rotation.
         var models = _importer.Parse(article, FileType.Ldt | FileType.Ies, "<Article_Number>_<Lamp_Flux>lm", _folder, 15);

         // The two flags give one model for each format, with LDT before IES.
         Assert.Equal(new[] { FileType.Ldt, FileType.Ies }, models.Select(m => m.ExportFileTypes).ToArray());
         foreach (var model in models) {
            Assert.Equal((Path.Combine(_folder, "DL-200_2000lm"), "Example Lighting Ltd", "DL-200", "Luminaire DL-200"), (model.FilePath, model.Manufacturer, model.ArticleNumber, model.ArticleName));
            // Sizes set in metres come out in millimetres: 0.6 becomes 600 and 0.1 becomes 100 for
            // the case, and 0.5 becomes 500 for the light-emitting surface.
            Assert.Equal((Shape3D.Cuboid, 600d, 600d, 100d, 500d, 500d), (model.CaseShape, model.CaseWidth, model.CaseLength, model.CaseHeight, model.LeoWidth, model.LeoLength));
            // The model carries the photometry bytes unchanged, the same bytes that were read from
            // downlight.ldt.
            Assert.Equal((15d, ldt), (model.G0Rotation, model.PhotometryData));
            var lampSet = Assert.Single(model.EquipmentModels);
            // Flux 2000 and power 20 come from the lamp data Luminaire sets, and the equipment
            // adds one light source and a total system power of 20.
            Assert.Equal(("LED 830", 2000d, 20d, 1, 20d), (lampSet.LampName, lampSet.LampFlux, lampSet.LampPower, lampSet.NumberOfLightSources, lampSet.TotalSystemPower));
         }
      }

      [Fact]
      public void A_list_and_a_filename_pattern_give_the_models_in_article_order_and_without_a_rotation_the_surface_keeps_its_own() {
         var first = Luminaire("A-1", Bytes("a"), null, "LED");
         // Only the first article's surface gets a rotation of 90, so with no rotation given to
         // Parse the models show 90 and the default 0.
         first.GeometryCombis[0].Geometries.OfType<PhotometricGeometry>().Single().LDCRotation = 90;
         var pattern = new FilenamePattern().Add("export-").Add(Placeholder.ArticleNumber);

         var models = _importer.Parse(new List<Article> { first, Luminaire("B-2", Bytes("b"), null, "LED") }, FileType.Ldt, pattern, _folder);

         // The pattern is the literal export- followed by the article number, and the models keep
         // the order of the list.
         Assert.Equal(new[] { "export-A-1", "export-B-2" }, models.Select(m => Path.GetFileName(m.FilePath)));
         Assert.Equal(new[] { 90d, 0d }, models.Select(m => m.G0Rotation));
      }

      [Fact]
      public void The_article_alone_gives_ldt_models_without_a_path() {
         // With only an article, Parse gives a single LDT model and sets no file path.
         var model = Assert.Single(_importer.Parse(Luminaire("A-1", Bytes("a"), null, "LED")));

         Assert.Equal(FileType.Ldt, model.ExportFileTypes);
         Assert.Null(model.FilePath);
      }

      [Fact]
      public void An_ldt_holds_every_lamp_set_of_one_photometry_and_the_same_photometry_for_the_same_file_is_one_model() {
         // Both lamp sets share the surface photometry, so a name made from the article number
         // alone holds both sets in one LDT, while adding the lamp name to an IES file name splits
         // them into two models.
         var article = Luminaire("A-1", Bytes("surface"), null, "LED 1", "LED 2");
         Assert.Equal(2, Assert.Single(_importer.Parse(article, FileType.Ldt, "<Article_Number>", _folder)).EquipmentModels.Count);
         Assert.Equal(2, _importer.Parse(article, FileType.Ies, "<Article_Number>_<Lamp_Name>", _folder).Count);

         // Now each lamp set's equipment carries the same equipment bytes: with one file name they
         // become a single model with the equipment photometry, and with lamp names in the pattern
         // they become two.
         article = Luminaire("A-1", Bytes("surface"), Bytes("equipment"), "LED 1", "LED 2");
         var model = Assert.Single(_importer.Parse(article, FileType.Ldt, "<Article_Number>", _folder));
         Assert.Equal(Bytes("equipment"), model.PhotometryData);
         Assert.Equal(2, _importer.Parse(article, FileType.Ldt, "<Lamp_Name>", _folder).Count);
      }

      [Fact]
      public void Photometry_comes_from_the_equipment_then_the_lamp_then_the_first_channel_as_far_as_overrides_allow() {
         var handler = new LightSourceHandler();
         // The surface begins by forbidding overrides, so the first check gets the surface bytes
         // even though the equipment and the lamp both have files.
         var leo = new LEO { LightEmittingSurface = new PhotometricGeometry { LDC = new Structure.File("surface.ldt", Bytes("surface")), LampCanOverridePhotometry = false } };
         var lampData = new LampData { Equip = new Equipment { PhotometryFile = Photometry("equipment"), LampCanOverridePhotometry = true }, Lamp = new LampGeometry { PhotometryFile = Photometry("lamp") } };
         string Used() => Encoding.ASCII.GetString(handler.GetPhotometricData(leo, lampData));

         Assert.Equal("surface", Used());
         leo.LightEmittingSurface.LampCanOverridePhotometry = true;
         Assert.Equal("equipment", Used());
         lampData.Equip.PhotometryFile = null;
         Assert.Equal("lamp", Used());
         lampData.Equip.LampCanOverridePhotometry = false;
         // If the equipment forbids overrides, the lamp's file is ignored as well and the surface
         // is used again.
         Assert.Equal("surface", Used());
         lampData.Equip.LampCanOverridePhotometry = true;
         lampData.Lamp = null;
         // With no lamp, the channel with the lowest SortNo is used, here SortNo 1 even though it
         // is added second.
         lampData.Module = new Module { Channels = { Channel(2, "second"), Channel(1, "first") } };
         Assert.Equal("first", Used());
      }

      [Fact]
      public void Parsing_refuses_no_format_and_no_article() {
         // FileType.None and a null article are both rejected with InvalidOperationException, not
         // with an empty result.
         Assert.Throws<InvalidOperationException>(() => _importer.Parse(Luminaire("A-1", Bytes("a"), null, "LED"), FileType.None, "<Article_Number>", _folder));
         Assert.Throws<InvalidOperationException>(() => _importer.ValidateArguments(null, FileType.Ldt));
      }

      private static byte[] Bytes(string text) => Encoding.ASCII.GetBytes(text);

      /// <summary>
      /// The PhotometryFile subtype marks the file as photometry, as the equipment file in
      /// Luminaire is marked too.
      /// </summary>
      private static Structure.File Photometry(string name) => new(name + ".ldt", Bytes(name)) { NodeSubType = (int)NodeSubTypes.PhotometryFile };

      private static Channel Channel(int sortNo, string photometry) => new() { SortNo = sortNo, Lamp = new LampGeometry { PhotometryFile = Photometry(photometry) } };

      /// <summary>A cuboid luminaire of one light-emitting object: a lamp set (equipment of 20 W and lamp) for each lamp, the first one's, then optional ones.</summary>
      private static Article Luminaire(string number, byte[] photometry, byte[] equipmentPhotometry, params string[] lamps) {
         var article = new Article { InternalIdentifier = number, Manufacturer = "Example Lighting Ltd", TimeStamp = DateTime.Now, LastModified = DateTime.Now, MountingNode = new Mounting() };
         article.SetNumber(0, number);
         article.SetName(0, "Luminaire " + number);
         article.Geometries.Add(new Geometry { NodeSubType = (int)GeometrySubType.DataItem, Shape3D = (int)Shape3D.Cuboid, SizeX = 0.6, SizeY = 0.6, SizeZ = 0.1 });
         GeometryCombi LampSet(string name) {
            // Every lamp gets flux 2000 and power 20, whatever its name.
            var lamp = new LampGeometry { LampData = new LampDataObj { Flux = 2000, Power = 20 } };
            lamp.LangDepInfos.Add(new LanguageDependentInformation { DialDefined = 1, InformationTypeID = (int)LanguageDependentInfoTypes.Name, LangID = 0, Content = name });
            var lampSet = new GeometryCombi();
            // When no equipment photometry is given, the equipment has no file, so the surface LDC
            // is the only photometry.
            lampSet.Geometries.Add(new Equipment(-1, 1, 20) { PhotometryFile = equipmentPhotometry == null ? null : new Structure.File("equipment.ldt", equipmentPhotometry) { NodeSubType = (int)NodeSubTypes.PhotometryFile } });
            lampSet.Geometries.Add(lamp);
            return lampSet;
         }
         var leo = new GeometryCombi();
         leo.Geometries.Add(new PhotometricGeometry { SizeX = 0.5, SizeY = 0.5, LDC = new Structure.File("photometry.ldt", photometry) });
         // The first lamp set goes into the light-emitting object itself and any further ones into
         // a single optional group, so an article with lamps LED 1 and LED 2 has one fixed and one
         // optional set.
         leo.GeometryCombis.Add(LampSet(lamps[0]));
         var optionals = new GeometryCombiOptional();
         optionals.GeometryCombis.AddRange(lamps.Skip(1).Select(LampSet));
         leo.GeometryCombiOptionals.Add(optionals);
         article.GeometryCombis.Add(leo);
         return article;
      }
   }
}
