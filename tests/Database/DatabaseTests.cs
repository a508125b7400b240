/*
 * Runs the luminaire database layer DBA against a fresh database file made from the template for
 * each test. The constructor creates and opens the file, and Dispose closes the connection before
 * deleting it. SaveLuminaire saves an article with one data item geometry and a light-emitting
 * object holding a photometric surface, an equipment and a saved lamp. Other tests then read it
 * back through GetLuminaireUsingFileCache or SQL. Count runs a query with a single ID parameter
 * and returns its row count. The ObjectCache test uses no database.
 */
using System.Data;
using Dial.Data.OleDatabases;
using Structure;
using Structure.Repositories;
using StructureEnums;
using Xunit;
using File = Structure.File;

namespace Tests.Database {
   /// <summary>The luminaire database through DBA, on a new database made from the template.</summary>
   public class DatabaseTests : IDisposable {
      /// <summary>
      /// A GUID in the file name gives each test instance its own database.
      /// </summary>
      private readonly string _path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dxb");
      private readonly DBA _dba;

      public DatabaseTests() {
         // The file must exist from the template before DBA opens it.
         Helper.CreateNewDatabaseFromTemplate(_path, false);
         _dba = new DBA(_path);
         _dba.OpenDBConnection();
      }

      public void Dispose() {
         _dba.CloseDBConnection();
         System.IO.File.Delete(_path);
      }

      /// <summary>A luminaire of one data item whose LEO holds the photometry, an equipment and a saved lamp.</summary>
      internal static int SaveLuminaire(DBA dba, string number, string photometry = "downlight.ldt") {
         var lamp = new LampGeometry { LampData = new LampDataObj { Flux = 2000, Power = 20 } };
         lamp.LangDepInfos.Add(new LanguageDependentInformation { DialDefined = 1, InformationTypeID = (int)LanguageDependentInfoTypes.Name, Content = "LED 830" });
         // The lamp is saved on its own first, so it has an ID before it goes into the lamp set
         // with LinkOnly set.
         lamp.ID = dba.SaveLamp(lamp, true);
         lamp.LinkOnly = true;

         var article = new Article { InternalIdentifier = number, Manufacturer = "Example" };
         // Names are set for language 0 and 1031, and the load test reads both back.
         article.SetNumber(0, number);
         article.SetName(0, "Downlight");
         article.SetName(1031, "Einbauleuchte");
         article.SetTranslationSavingMode(true);
         article.Geometries.Add(new Geometry { NodeSubType = (int)GeometrySubType.DataItem, SizeX = 0.6, SizeY = 0.6, SizeZ = 0.1 });
         var surface = new PhotometricGeometry { SizeX = 0.5, SizeY = 0.4 };
         surface.LDC = new File(photometry, System.IO.File.ReadAllBytes(TestData.PathOf(photometry)));
         var lampSet = new GeometryCombi();
         // This equipment is read back as two lamps with a total load of 40.
         lampSet.Geometries.Add(new Equipment(-1, 2, 40));
         lampSet.Geometries.Add(lamp);
         // The tree runs from the article to a light-emitting combi holding the surface and a
         // lamp-set combi, which holds the equipment and the lamp.
         var leo = new GeometryCombi();
         leo.Geometries.Add(surface);
         leo.GeometryCombis.Add(lampSet);
         article.GeometryCombis.Add(leo);
         // Returns the ID that SaveSimpleLuminaire gives the saved luminaire.
         return dba.SaveSimpleLuminaire(article, forceRefresh: true);
      }

      private int Count(string sql, int id) =>
         _dba.ExecuteDBQuery(sql, new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> { new("ID", System.Data.OleDb.OleDbType.Integer, id) }).Rows.Count;

      [Fact]
      public void A_saved_luminaire_loads_with_its_tree_values_and_texts_per_language() {
         var id = SaveLuminaire(_dba, "DL-1");

         // A second DBA on the same file loads the luminaire, so the values come back through a
         // new connection, not the one that saved them.
         using var scope = new DbaConnectionScope(new DBA(_path));
         var article = scope.Dba.GetLuminaireUsingFileCache(id);
         var leo = Assert.Single(Assert.Single(ULDEngine.GetDataItems(article)).LEOList);
         Assert.Equal(("DL-1", "Downlight", "Einbauleuchte"), (article.GetNumber(), article.GetName(), article.GetName(1031)));
         Assert.Equal((0.5, 0.4), (leo.LightEmittingSurface.SizeX, leo.LightEmittingSurface.SizeY));
         Assert.Equal(System.IO.File.ReadAllBytes(TestData.PathOf("downlight.ldt")), leo.LightEmittingSurface.LDC.BinaryContent);
         Assert.Equal("downlight.ldt", leo.LightEmittingSurface.LDC.FileName);
         Assert.Equal((2, 40.0), (leo.LampData.Equip.NoLamps, leo.LampData.Equip.TotalLoad));
         Assert.Equal((2000.0, "LED 830"), (leo.LampData.Lamp.LampData.Flux, leo.LampData.Lamp.GetName()));
         Assert.Contains(_dba.GetLuminaireTable(false).Rows.Cast<DataRow>(), r => (string)r["ArticleNumber"] == "DL-1");
      }

      [Fact]
      public void A_loaded_luminaire_saved_again_keeps_its_geometry_types() {
         var id = SaveLuminaire(_dba, "DL-1");
         // Every geometry row is set to type 3 before the reload. After saving again, no row may
         // differ from 3, so the save keeps the types it loaded.
         _dba.ExecuteDBNonQuery("UPDATE Geometry SET GeometryTypeID = 3");

         _dba.SaveSimpleLuminaire(_dba.GetLuminaireUsingFileCache(id), forceRefresh: true);
         Assert.Equal(0, _dba.ExecuteDBQuery("SELECT ID FROM Geometry WHERE GeometryTypeID <> 3").Rows.Count);
      }

      [Fact]
      public void A_file_saved_twice_is_stored_once_by_its_checksum() {
         SaveLuminaire(_dba, "DL-1");
         SaveLuminaire(_dba, "DL-2");
         // Three saves use two distinct photometry files, since two share downlight.ldt, so
         // FileContent must hold two rows.
         SaveLuminaire(_dba, "DL-3", "lambertian.ldt");

         Assert.Equal(2, _dba.ExecuteDBQuery("SELECT ID FROM FileContent").Rows.Count);
      }

      [Fact]
      public void A_luminaire_taken_off_its_parent_is_removed_with_its_links_by_the_clean_up() {
         var id = SaveLuminaire(_dba, "DL-1");
         var other = SaveLuminaire(_dba, "DL-2");

         // This removes only the link from parent 1 to the first luminaire. CleanUpDatabase then
         // removes that node and its link rows, while the second luminaire still loads.
         _dba.DeleteLink(1, id, TableNames.Node);
         _dba.CleanUpDatabase();

         Assert.Equal(0, Count("SELECT ID FROM Node WHERE ID = [ID:]", id));
         Assert.Equal(0, Count("SELECT ParentID FROM NodeLink WHERE ParentID = [ID:] OR ChildID = [ID:]", id));
         Assert.Equal(0, Count("SELECT ParentID FROM Link WHERE ParentID = [ID:]", id));
         Assert.Equal("DL-2", _dba.GetLuminaireUsingFileCache(other).GetNumber());
      }

      [Fact]
      public void A_missed_lookup_leaves_the_least_recently_used_order_so_the_limit_holds() {
         var cache = new ObjectCache { Limit = 2 };

         // GetItem on a missing key throws.
         Assert.Throws<KeyNotFoundException>(() => cache.GetItem("missing"));
         // After that, three adds into a cache limited to 2 must leave two items and evict "a",
         // the least recently used.
         Assert.True(cache.Add("a", 1) && cache.Add("b", 2) && cache.Add("c", 3));
         Assert.Equal(2, cache.ItemCount);
         Assert.False(cache.ContainsKey("a"));
      }

      /// <summary>Jet constructs that the replacement translates, each through 021 SQL that uses it.</summary>
      [Fact]
      public void The_libraries_jet_sql_runs_on_the_replacement() {
         SaveLuminaire(_dba, "DL-1");
         var lamps = _dba.Locator.Resolve<LampRepository>();

         // Left(...), "..." literals, GROUP BY ... HAVING over nested INNER JOINs.
         var lamp = Assert.Single(_dba.GetLampList(0, false, false).Rows.Cast<DataRow>());
         Assert.Equal("LED 830", lamp["Name"]);
         // IIf(Count(...) = 0, ...).
         Assert.False(lamps.IsDeletedLamp(Convert.ToInt32(lamp["ID"])));
         // INSERT then @@IDENTITY of the same connection.
         var first = _dba.LumsearchDataAccess.CreateTemplate().Id;
         // The second template's ID is exactly one more than the first's.
         Assert.Equal(first + 1, _dba.LumsearchDataAccess.CreateTemplate().Id);
         // A bracketed name after AS is an alias, not a parameter of the same name.
         Assert.Empty(_dba.Locator.Resolve<AttributeRepository>().GetAllAttributesBySectionAndCategory(1, "General").Rows);
      }
   }
}
