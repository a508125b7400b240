/*
 * Base class for tests that need a catalogue database with one luminaire in it. The constructor
 * creates a temp folder, makes a database there from the template and opens Dba on it. It then
 * saves a lamp and a luminaire whose lamp set links to that lamp, keeping both ids. The luminaire
 * has a data item geometry and a LEO whose photometric geometry holds downlight.ldt and whose lamp
 * set pairs an equipment with the lamp. Helpers read the luminaire through a separate connection,
 * build a translation grid from LanguageDependentInfo and list every text, and Dispose closes Dba
 * before deleting the folder.
 */
using System.Data;
using System.Globalization;
using Structure;
using StructureEnums;
using File = System.IO.File;
using StructureFile = Structure.File;

namespace Tests.StructureFiles {
   /// <summary>A new database in a temp folder with one luminaire of downlight.ldt, saved as the example's db-add-luminaire saves it.</summary>
   public abstract class LuminaireDatabase : IDisposable {
      /// <summary>
      /// Unique per instance; xUnit creates one for each test, so each test gets its own database
      /// file.
      /// </summary>
      protected readonly string Folder = Path.Combine(Path.GetTempPath(), "structure-files-" + Guid.NewGuid().ToString("N"));
      protected readonly string Database;
      protected readonly DBA Dba;
      protected readonly int ArticleId;
      protected readonly int LampId;

      protected LuminaireDatabase() {
         Directory.CreateDirectory(Folder);
         Database = Path.Combine(Folder, "Catalogue.dxb");
         Helper.CreateNewDatabaseFromTemplate(Database, false);
         Dba = new DBA(Database);
         // The connection stays open until Dispose; subclasses query and save through Dba
         // directly.
         Dba.OpenDBConnection();
         var lamp = new LampGeometry { LampData = new LampDataObj { Flux = 2000, Power = 20 }, SpectrumRef = new Spectrum(1, "White LED", File.ReadAllText(TestData.PathOf("white-led.txt")), 1) };
         lamp.LangDepInfos.Add(Text(LanguageDependentInfoTypes.Name, "LED module 830"));
         lamp.LangDepInfos.Add(Text(LanguageDependentInfoTypes.LampColor, "3000"));
         // The id from SaveLamp is written back to the lamp and kept in LampId, so the lamp set
         // below refers to the saved lamp.
         LampId = lamp.ID = Dba.SaveLamp(lamp, true);
         // Set once the lamp has its database id and before the luminaire holding it is saved.
         lamp.LinkOnly = true;

         var article = new Article { InternalIdentifier = "DL-200", Manufacturer = "Example Lighting Ltd", TimeStamp = DateTime.Now, LastModified = DateTime.Now };
         article.SetNumber(0, "DL-200");
         article.SetName(0, "Downlight 200");
         // Sizes in metres; the LDT export test expects 600 and 100 for this data item.
         article.Geometries.Add(new Geometry { NodeSubType = (int)GeometrySubType.DataItem, SizeX = 0.6, SizeY = 0.6, SizeZ = 0.1 });
         var lampSet = new GeometryCombi();
         lampSet.Geometries.Add(new Equipment(-1, 1, 20));
         lampSet.Geometries.Add(lamp);
         var leo = new GeometryCombi();
         // The 0.5 m width of this photometric geometry is the 500 the LDT export test expects.
         leo.Geometries.Add(new PhotometricGeometry { SizeX = 0.5, SizeY = 0.5, LDC = new StructureFile("downlight.ldt", File.ReadAllBytes(TestData.PathOf("downlight.ldt"))) });
         leo.GeometryCombis.Add(lampSet);
         article.GeometryCombis.Add(leo);
         ArticleId = Dba.SaveSimpleLuminaire(article, forceRefresh: true);
      }

      public void Dispose() {
         // Closed before the folder is deleted, because the database file lies inside that folder.
         Dba.CloseDBConnection();
         Directory.Delete(Folder, true);
      }

      /// <summary>
      /// Language 0 unless given; every text is marked with DialDefined 1.
      /// </summary>
      protected static LanguageDependentInformation Text(LanguageDependentInfoTypes type, string content, int language = 0) =>
         new() { DialDefined = 1, InformationTypeID = (int)type, LangID = language, Content = content };

      /// <summary>The luminaire as a new connection reads it, past the caches of <see cref="Dba"/>.</summary>
      protected Article Luminaire() {
         // A new DBA inside a scope that is disposed after the read, so Dba's connection and
         // caches take no part.
         using var scope = new DbaConnectionScope(new DBA(Database));
         return scope.Dba.GetLuminaireUsingFileCache(ArticleId);
      }

      /// <summary>The host's translation grid, as the example's translations commands build it.</summary>
      protected DataTable TranslationTable(params int[] moreLanguages) {
         // Ordered by ID, then LanguageID, so the translations of one text come together and in
         // language order.
         using var rows = Dba.ExecuteDBQuery("SELECT ID, LanguageID, DialDefined, SortNo, LanguageDependentInfoTypeID, Content, CopiedFrom, TypeName FROM LanguageDependentInfo ORDER BY ID, LanguageID");
         var table = new DataTable();
         foreach (var column in new[] { "ID", "LanguageDependentInfoTypeID", "TypeName", "DialDefined", "SortNo", "CopiedFrom" }) {
            table.Columns.Add(column, column == "TypeName" ? typeof(string) : typeof(int));
         }
         // One string column per language found in the table or passed in, without duplicates,
         // sorted and named by the invariant number. For example, language 0 in the database plus
         // moreLanguages 7 gives columns "0" and "7"; 7 stays empty until a CSV import fills it.
         foreach (var language in rows.Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["LanguageID"])).Concat(moreLanguages).Distinct().OrderBy(l => l)) {
            table.Columns.Add(language.ToString(CultureInfo.InvariantCulture), typeof(string));
         }
         // One grid row per text ID; type, name and sort data come from its first translation, and
         // each translation's content goes into its language column, so languages without a
         // translation stay DBNull.
         foreach (var text in rows.Rows.Cast<DataRow>().GroupBy(r => Convert.ToInt32(r["ID"]))) {
            var first = text.First();
            var row = table.Rows.Add(text.Key, first["LanguageDependentInfoTypeID"], first["TypeName"], first["DialDefined"], first["SortNo"], first["CopiedFrom"]);
            foreach (var translation in text) {
               row[Convert.ToString(translation["LanguageID"], CultureInfo.InvariantCulture)] = translation["Content"];
            }
         }
         return table;
      }

      /// <summary>All texts as "id/language=content", in order.</summary>
      protected string[] Texts() {
         using var rows = Dba.ExecuteDBQuery("SELECT ID, LanguageID, Content FROM LanguageDependentInfo ORDER BY ID, LanguageID");
         // Each entry reads like "12/0=Downlight 200"; the query's ordering makes the array
         // comparable before and after a change.
         return rows.Rows.Cast<DataRow>().Select(r => $"{r["ID"]}/{r["LanguageID"]}={r["Content"]}").ToArray();
      }
   }
}
