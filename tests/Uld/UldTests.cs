/*
 * Tests ULD creation from luminaires saved in a fresh database for each test. SaveLuminaire stores
 * a luminaire with a data item and one LEO holding a default and an optional equipment. Load reads
 * it back through _dba, ULDEngine writes a ULD, and ULDCreator turns it into product objects to
 * assert on. Further tests cover a zip with one ULD per equipment, refusal of an invalid
 * photometry, and ULDEngine's static switches for user properties and accessories. Static settings
 * and switches a test changes are reset in finally blocks.
 */
using System.IO.Compression;
using Dial.Dialux.LuminaireDataTools;
using Dial.Dialux.UnifiedLuminaireData;
using Structure;
using StructureEnums;
using Xunit;
using File = System.IO.File;

#pragma warning disable SYSLIB0011
namespace Tests.Uld {
   /// <summary>
   /// ULDs of luminaires saved in a new database, read back through the ULD creator stand-in. One
   /// class, so the engine's static switches change for one test at a time.
   /// </summary>
   public class UldTests : IDisposable {
      private readonly string _folder = Path.Combine(Path.GetTempPath(), "uld-" + Guid.NewGuid().ToString("N"));
      private readonly DBA _dba;
      private readonly DbaConnectionScope _scope;

      public UldTests() {
         Directory.CreateDirectory(_folder);
         var path = Path.Combine(_folder, "test.dxb");
         Helper.CreateNewDatabaseFromTemplate(path, false);
         _dba = new DBA(path);
         // The scope lives as long as the test and is disposed before the folder holding test.dxb
         // is deleted.
         _scope = new DbaConnectionScope(_dba);
      }

      public void Dispose() {
         _scope.Dispose();
         Directory.Delete(_folder, true);
      }

      [Fact]
      public void A_luminaires_data_item_leo_and_equipments_reach_the_written_uld() {
         var file = Path.Combine(_folder, "a.uld");
         ULDEngine.CreateULDAndSaveToFile(Load(SaveLuminaire("downlight.ldt")), file);

         var product = (IProductDisp6)new ULDCreator().CreateFromFile(file);
         var dataItem = (IDataItemDisp8)product.DataItem.Single();
         // The data item's 0.6 × 0.6 × 0.1 from SaveLuminaire.
         Assert.Equal(new object[] { 0.6, 0.6, 0.1 }, (object[])dataItem.Size);
         var leo = dataItem.GetLeos().Single();
         // The LEO takes the photometric geometry's 0.5 × 0.3, which overrides the model, with 0.0
         // as third size.
         Assert.Equal(new object[] { 0.5, 0.3, 0.0 }, (object[])leo.Size);
         // One lamp data per equipment, the default equipment (SortNo 0) first.
         var lampData = leo.LampData.Cast<LampDataClass>().ToList();
         Assert.Equal(new[] { "LED A", "LED B" }, lampData.Select(l => l.Name[0]));
         // NoLamps and TotalLoad match the Equipment arguments (2, 40) and (1, 30); TotalFlux
         // matches NoLamps × lamp flux, 2 × 2000 = 4000 and 1 × 3500.
         Assert.Equal(new[] { 2, 1 }, lampData.Select(l => l.NoLamps));
         Assert.Equal(new[] { 4000.0, 3500.0 }, lampData.Select(l => l.TotalFlux));
         Assert.Equal(new[] { 40.0, 30.0 }, lampData.Select(l => l.TotalLoad));
         Assert.Equal("DL-200", product.ArticleNo[0]);
      }

      [Fact]
      public void The_zip_named_by_the_uld_pattern_holds_one_uld_per_equipment_named_by_the_zip_pattern() {
         var id = SaveLuminaire("downlight.ldt");
         var patterns = Helper.UldZipArchiveFileNamePatterns;
         // The three zip-pattern placeholders give the entry names' article number, lamp name and
         // flux, joined by underscores; the ULD pattern with "Mould " prefixed names the zip
         // itself.
         ToolSettingsAccess.SetOption("UldZipFileNamePattern", $"{patterns[4]}_{patterns[6]}_{patterns[9]}");
         ToolSettingsAccess.SetOption("UldFileNamePattern", $"Mould {Helper.UldFileNamePatterns[2]}");
         try {
            new UldZipExporter(_dba, _folder).ExportUldForEachEquipment(id);
         }
         finally {
            // Reset to null even on failure, so later tests get the default patterns.
            ToolSettingsAccess.SetOption("UldZipFileNamePattern", null);
            ToolSettingsAccess.SetOption("UldFileNamePattern", null);
         }

         using var zip = ZipFile.OpenRead(Path.Combine(_folder, "Mould Downlight 200.zip"));
         Assert.Equal(new[] { "DL-200_LED A_4000.uld", "DL-200_LED B_3500.uld" }, zip.Entries.Select(e => e.FullName));
         foreach (var entry in zip.Entries) {
            using var stream = new MemoryStream();
            using (var entryStream = entry.Open()) {
               entryStream.CopyTo(stream);
            }
            var uld = (IProductDisp6)new ULDCreator().CreateFromSafearray(stream.ToArray());
            // Each entry holds one equipment, so its single LEO has exactly one lamp data.
            Assert.Equal(1, uld.GetLeos().Single().NrLampData);
         }
      }

      [Fact]
      public void An_invalid_photometry_is_refused_unless_allowed() {
         var article = Load(SaveLuminaire("uld-dark.ldt"));
         var file = Path.Combine(_folder, "dark.uld");

         // uld-dark.ldt counts as invalid: without permission the array is null and no file is
         // written.
         Assert.True(ULDEngine.HasArticleInvalidPhotometries(article));
         Assert.Null(ULDEngine.CreateULDAndReturnSafearray(article));
         ULDEngine.CreateULDAndSaveToFile(article, file);
         Assert.False(File.Exists(file));
         // The second argument true allows the invalid photometry, and the ULD is created with one
         // LEO.
         var uld = (IProductDisp6)new ULDCreator().CreateFromSafearray(ULDEngine.CreateULDAndReturnSafearray(article, true));
         Assert.Single(uld.GetLeos());
      }

      [Fact]
      public void User_properties_and_accessories_reach_the_product_when_their_switches_are_on() {
         var id = SaveLuminaire("downlight.ldt");
         var accessory = new Accessory();
         accessory.LangDepInfos.Add(new LanguageDependentInformation { DialDefined = 1, InformationTypeID = (int)LanguageDependentInfoTypes.Name, LangID = 0, Content = "Glare shield" });
         var combination = _dba.SaveAccessoryCombination(new List<int> { _dba.SaveAccessory(accessory, false) }, false, false);
         _dba.SaveLuminaireAccessoryCombination(id, combination, false);

         try {
            // The type-12 text saved with the luminaire appears as AdditionalText1; the accessory
            // appears with its quoted name.
            Assert.Contains("AdditionalText1 = Made to order", UserProperties(id));
            Assert.Contains(UserProperties(id), p => p.StartsWith("Accessories = ") && p.Contains("\"Glare shield\""));

            // The switches are static, so turning them off in turn changes every later ULD until
            // finally restores both.
            ULDEngine.WriteAccessoryProperties = false;
            Assert.Equal(new[] { "AdditionalText1 = Made to order" }, UserProperties(id));

            ULDEngine.WriteUserDefinedProperties = false;
            Assert.Empty(UserProperties(id));
         }
         finally {
            ULDEngine.WriteAccessoryProperties = true;
            ULDEngine.WriteUserDefinedProperties = true;
         }
      }

      private List<string> UserProperties(int id) {
         var article = Load(id);
         // An Article's finalizer drops the accessory callback registered under its ID, also one that
         // a later copy of the same luminaire registered: earlier copies are finalized first.
         GC.Collect();
         GC.WaitForPendingFinalizers();
         // The collection runs while article is still held by the local, so only older copies are
         // finalized, and their callbacks are gone before this copy's properties are set.
         _dba.UserPropertyProvider.SetUserProperties(article);
         var uld = (IProductDisp6)new ULDCreator().CreateFromSafearray(ULDEngine.CreateULDAndReturnSafearray(article));
         return uld.UserDefinedProperty.Cast<UserDefinedProperty>().Select(p => $"{p.Name} = {p.Value}").ToList();
      }

      private Article Load(int id) => _dba.GetLuminaireUsingFileCache(id);

      /// <summary>
      /// A luminaire of one data item whose LEO takes its size from the structure and holds two
      /// equipments: a default one with lamp A and an optional one with lamp B.
      /// </summary>
      private int SaveLuminaire(string photometry) {
         var article = new Article { InternalIdentifier = "DL-200", Manufacturer = "Example Lighting Ltd" };
         article.SetNumber(0, "DL-200");
         article.SetName(0, "Downlight 200");
         // Information type 12 is the text that reaches the ULD as AdditionalText1.
         article.LangDepInfos.Add(new LanguageDependentInformation { DialDefined = 1, InformationTypeID = 12, LangID = 0, Content = "Made to order" });
         article.Geometries.Add(new Geometry { NodeSubType = (int)GeometrySubType.DataItem, SizeX = 0.6, SizeY = 0.6, SizeZ = 0.1 });
         // OverridesTheModel is what makes the LEO report this geometry's 0.5 × 0.3 size.
         var surface = new PhotometricGeometry { SizeX = 0.5, SizeY = 0.3, Shape2D = 1, OverrideModelGeometryEnum = OverrideModelGeometryEnum.OverridesTheModel };
         surface.LDC = new Structure.File(photometry, File.ReadAllBytes(TestData.PathOf(photometry)));
         var leo = new GeometryCombi();
         leo.Geometries.Add(surface);
         // The default equipment goes straight into the LEO with SortNo 0; the optional one sits
         // in a GeometryCombiOptional with SortNo 1, and the ULD lists its lamp data second.
         leo.GeometryCombis.Add(LampSet(new Equipment(-1, 2, 40) { SortNo = 0 }, "LED A", 2000));
         var optional = new GeometryCombiOptional();
         optional.GeometryCombis.Add(LampSet(new Equipment(-1, 1, 30) { SortNo = 1 }, "LED B", 3500));
         leo.GeometryCombiOptionals.Add(optional);
         article.GeometryCombis.Add(leo);
         return _dba.SaveSimpleLuminaire(article, forceRefresh: true);
      }

      private GeometryCombi LampSet(Equipment equipment, string lampName, double flux) {
         var lamp = new LampGeometry { LampData = new LampDataObj { Flux = flux, Power = 20, ColorTemperature = "3000K" } };
         lamp.LangDepInfos.Add(new LanguageDependentInformation { DialDefined = 1, InformationTypeID = (int)LanguageDependentInfoTypes.Name, LangID = 0, Content = lampName });
         // Saved first so the lamp has an id before the lamp set links it.
         lamp.ID = _dba.SaveLamp(lamp, true);
         lamp.LinkOnly = true;
         var lampSet = new GeometryCombi();
         lampSet.Geometries.Add(equipment);
         lampSet.Geometries.Add(lamp);
         return lampSet;
      }
   }
}
