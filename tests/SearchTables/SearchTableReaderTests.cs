/*
 * Tests the search-table readers. One reader turns an XML table, or a zip that it extracts beside
 * itself, into SearchRow values. The other reads a database and gives the rows of one language and
 * table type grouped by article. Each test collects the observable with ToList().Wait(), which
 * blocks and rethrows an OnError exception as itself, so Assert.Throws can catch it. Variants of
 * the XML table are the data folder's copy with its second element changed, saved in a per-test
 * temp folder that Dispose deletes.
 */
using System.Reactive.Linq;
using System.Xml.Linq;
using Dial.Catalogues.SearchTableRx;
using SearchTableWorksEnums;
using Xunit;

namespace Tests.SearchTables {
   public sealed class SearchTableReaderTests : IDisposable {
      /// <summary>
      /// Fixture files are read from "data" under the application base directory, never written
      /// there.
      /// </summary>
      private static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
      /// <summary>
      /// The folder is created as the field initialises; xUnit builds a new instance for each test,
      /// so every test writes into its own uniquely named folder.
      /// </summary>
      private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "searchtables-" + Guid.NewGuid().ToString("N"))).FullName;

      /// <summary>
      /// Recursive, so an extracted or rewritten table inside the folder goes with it.
      /// </summary>
      public void Dispose() => Directory.Delete(_folder, true);

      private static IList<SearchRow> ReadXml(string path, bool lamp = false) {
         using var reader = new SearchTableXmlReader(path);
         // The reader is disposed only after Wait has returned, so every row has been read by
         // then.
         return reader.ReadXmlAsync(lamp).ToList().Wait();
      }

      /// <summary>The search table written by DataTable.WriteXml with one row changed by <paramref name="change"/>, saved in the test folder.</summary>
      private string Table(Action<XElement> change, SaveOptions options = SaveOptions.None) {
         var document = XDocument.Load(Path.Combine(Data, "SearchTable(1033).xml"));
         // change receives the root's second child element; First throws if the root has fewer
         // than two children.
         change(document.Root.Elements().Skip(1).First());
         // Saved under the fixture's own file name, so a second call in one test would overwrite
         // the first table.
         var path = Path.Combine(_folder, "SearchTable(1033).xml");
         document.Save(path, options);
         return path;
      }

      [Fact]
      public void The_xml_reader_gives_every_row_with_its_value_type() {
         var rows = ReadXml(Path.Combine(Data, "SearchTable(1033).xml"));

         Assert.Equal(11, rows.Count);
         var power = rows.Single(r => r.ArticleNodeId == 101 && r.Category == SearchCategories.Power);
         Assert.Equal(CategoryType.Value, power.CategoryType);
         Assert.Equal("18.5", power.StringValue);
         var additional = rows.Single(r => r.Category == SearchCategories.AdditionalText);
         Assert.Equal("AdditionalText3", additional.CategoryString);
         Assert.Equal(ProductParts.Group1, rows.Single(r => r.ParentId == 12).ProductPart);
         // ValueOr(0) turns a missing node id into 0, so a lamp row without one fails the
         // assertion instead of throwing.
         Assert.Equal(501, rows.Single(r => r.ProductPart == ProductParts.Lamp).NodeId.ValueOr(0));
      }

      [Fact]
      public void An_unindented_file_gives_the_same_rows() {
         // The no-op change with DisableFormatting rewrites the same table without indentation, so
         // the reader must not rely on whitespace between elements.
         var rows = ReadXml(Table(_ => { }, SaveOptions.DisableFormatting));

         Assert.Equal(11, rows.Count);
         Assert.Equal("DL-150-830", rows[1].StringValue);
      }

      [Fact]
      public void An_unknown_product_part_reaches_OnError() {
         // The unreadable part name is expected to come out of Wait as an ArgumentException.
         var path = Table(row => row.Element("ProductPart").Value = "Gadget");

         Assert.Throws<ArgumentException>(() => ReadXml(path));
      }

      [Fact]
      public void A_row_without_ParentId_reaches_OnError() {
         var path = Table(row => row.Element("ParentId").Remove());

         Assert.Throws<InvalidOperationException>(() => ReadXml(path));
      }

      [Fact]
      public void The_zip_reader_reads_the_table_and_deletes_it_on_Dispose() {
         // The zip is copied into the temp folder so that the table it extracts lands there, next
         // to the copy.
         var zip = Path.Combine(_folder, "LampSearchTable(1033).zip");
         File.Copy(Path.Combine(Data, "zip", "LampSearchTable(1033).zip"), zip);
         var extracted = Path.Combine(_folder, "LampSearchTable(1033).xml");

         using (var reader = new SearchTableXmlReader(zip)) {
            var rows = reader.ReadXmlAsync(true).ToList().Wait();
            Assert.Equal(4, rows.Count);
            Assert.True(File.Exists(extracted));
         }

         // Checked after the using block: only the reader's Dispose has run in between.
         Assert.False(File.Exists(extracted));
      }

      [Fact]
      public void The_database_reader_gives_one_group_per_article_of_the_language() {
         var path = SearchTableDatabase.Create(_folder);

         using var reader = new SearchTableDbReader(path);
         var groups = reader.ReadDbAsync(1033, SearchTableType.Search).ToList().Wait();

         // Comparing the whole sequence also fixes the order of the groups, ascending by article
         // node id.
         Assert.Equal(new[] { 0, 101, 102 }, groups.Select(g => g.ArticleNodeId));
         var article = groups[1].ArticleSearchRows;
         Assert.Equal(6, article.Count);
         Assert.Equal("Downlight 150", article.Single(r => r.Category == SearchCategories.Bezeichnung).StringValue);
         Assert.Equal(CategoryType.NodeId, article.Single(r => r.ProductPart == ProductParts.Lamp).CategoryType);
         Assert.Equal(CategoryType.Value, article.Single(r => r.Category == SearchCategories.Power).CategoryType);
      }

      [Fact]
      public void The_database_reader_reads_the_lamp_table_again_on_its_closed_connection() {
         var path = SearchTableDatabase.Create(_folder);

         using var reader = new SearchTableDbReader(path);
         reader.ReadDbAsync(1033, SearchTableType.Search).ToList().Wait();
         // The second read uses the same reader after the first read has completed.
         var lamps = reader.ReadDbAsync(1033, SearchTableType.LampSearch).ToList().Wait();

         Assert.Equal(new[] { 501, 502 }, lamps.Select(g => g.ArticleNodeId));
         Assert.Equal("3600", lamps[1].ArticleSearchRows.Single(r => r.Category == SearchCategories.Lightstream).StringValue);
      }

      [Fact]
      public void An_unknown_category_in_the_database_reaches_OnError() {
         // The extra SQL statement is applied to the new database and gives article 102 a category
         // name that the reader cannot map.
         var path = SearchTableDatabase.Create(_folder, "UPDATE SearchTable SET Category = 'Colour' WHERE ArticleNodeId = 102");

         using var reader = new SearchTableDbReader(path);

         Assert.Throws<ArgumentException>(() => reader.ReadDbAsync(1033, SearchTableType.Search).ToList().Wait());
      }
   }
}
