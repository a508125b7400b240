using Dial.PlugInComponents;
using Dial.PlugInComponents.Model;
using Xunit;

namespace Tests.PlugIns {
   /// <summary>The sample catalogues of example/data/catalogues, read through 017 as the example program reads them.</summary>
   internal static class Catalogue {
      public static readonly string Root = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "catalogues");
      public static readonly string Indoor = Path.Combine(Root, "Indoor", "SearchTable(1033).xml");
      public static readonly string Configuration = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "catalogue-config.json");

      /// <summary>Starts the generator and waits for StructureCreated; an error fails the test.</summary>
      public static ArticleStructureGenerator Read(string path) {
         var structure = new ArticleStructureGenerator(path);
         using var finished = new ManualResetEventSlim();
         Exception error = null;
         structure.StructureCreated += finished.Set;
         structure.OnError += e => {
            error = e;
            finished.Set();
         };
         structure.ReadArticles();
         Assert.True(finished.Wait(TimeSpan.FromSeconds(30)));
         Assert.Null(error);
         return structure;
      }

      /// <summary>The indoor catalogue's five articles in node order.</summary>
      public static List<Article> Articles() => Read(Indoor).Articles.Values.OrderBy(a => a.NodeId).ToList();

      public static Article Article(this IEnumerable<Article> articles, string number) => articles.Single(a => a.Number == number);

      public static string[] Numbers(this IEnumerable<Article> articles) => articles.Select(a => a.Number).ToArray();
   }
}
