using System.Reactive.Linq;
using Dial.Catalogues.SearchTableRx;
using SearchTableWorksEnums;

namespace Example {
   internal static partial class Program {
      /// <summary>
      /// Reads a search table (001) through the reader its file calls for: XML or zip through
      /// SearchTableXmlReader, a database through SearchTableDbReader; prints the rows by article.
      /// Arguments after the file: a language id (database only; the XML file name carries its own)
      /// and "lamp" for the lamp table.
      /// </summary>
      private static void SearchTable(string[] args) {
         var path = args[0];
         var lamp = args.Skip(1).Any(a => a.Equals("lamp", StringComparison.OrdinalIgnoreCase));
         var lcid = args.Skip(1).Select(a => int.TryParse(a, out var n) ? n : (int?)null).FirstOrDefault(n => n.HasValue) ?? 1033;

         List<(int Article, List<SearchRow> Rows)> articles;
         if (path.EndsWith(".xml", StringComparison.OrdinalIgnoreCase) || path.EndsWith(".zip", StringComparison.OrdinalIgnoreCase)) {
            using var reader = new SearchTableXmlReader(path);
            var rows = reader.ReadXmlAsync(lamp).ToList().Wait();
            articles = rows.GroupBy(r => r.ArticleNodeId).Select(g => (g.Key, g.ToList())).ToList();
         }
         else {
            using var reader = new SearchTableDbReader(path);
            var groups = reader.ReadDbAsync(lcid, lamp ? SearchTableType.LampSearch : SearchTableType.Search).ToList().Wait();
            articles = groups.Select(g => (g.ArticleNodeId, g.ArticleSearchRows)).ToList();
            Console.WriteLine($"Language:   {lcid}");
         }

         Console.WriteLine($"Table:      {(lamp ? "LampSearchTable" : "SearchTable")}");
         foreach (var (article, rows) in articles) {
            Console.WriteLine($"Article {article}: {rows.Count} row(s)");
            foreach (var row in rows) {
               var category = row.CategoryString ?? row.Category.ToString();
               Console.WriteLine($"   {row.ProductPart,-12} {category,-16} {row.CategoryType,-6} {row.StringValue}  (parent {row.ParentId})");
            }
         }
         Console.WriteLine($"Articles:   {articles.Count}, rows: {articles.Sum(a => a.Rows.Count)}");
      }
   }
}
