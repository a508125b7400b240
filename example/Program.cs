// The program's start: one short command per job, each calling the project's real classes on the
// files named on its command line and printing what comes back.
namespace Example {
   internal static partial class Program {
      private delegate void Job(string[] args);

      private static readonly (string Name, string Arguments, int Count, Job Run)[] Commands = {
         ("tm33", "<in.xml> <out.xml>", 2, Tm33),
         ("colour", "<spectrum.txt>", 1, Colour),
         ("messaging", "<uld file>", 1, Messaging),
         ("photometry", "<file.ldt|file.ies>", 1, Photometry),
         ("photometry-convert", "<in> <out.ldt|out.ies>", 2, PhotometryConvert),
         ("spot", "<beam angle> <file1> <file2> [...]", 3, Spot),
         ("classify", "<file>", 1, Classify),
         ("ugr", "<file> [flux]", 1, Ugr),
         ("utilization", "<file> <room length> <width> <height> <rows> <columns>", 6, Utilization),
         ("maintenance", "[cleaning interval years] [burning hours]", 0, Maintenance),
         ("emergency", "<file>", 1, Emergency),
         ("searchtable", "<file.xml|file.zip|file.db> [lcid] [lamp]", 1, SearchTable),
         ("articles", "<SearchTable(lcid).xml|.zip>", 1, Articles),
         ("catalogue-config", "<config.json> [lcid]", 1, CatalogueConfig),
         ("locate", "<root folder> [lcid] [zip|xml]", 1, Locate),
         ("search", "<SearchTable.xml> [--text T] [--filter name=value ...] [--sort value[:asc|:desc]]", 1, Search),
         ("details", "<SearchTable.xml> <article number> [config.json]", 2, Details),
         ("chart", "<kind> <file.ldt|file.ies|spectrum.txt|sky.txt> <out> [png|bmp|svg|xaml]", 3, Chart),
         ("update-publish", "<folder> <base url> program <version> <setup> | database <catalogue version> <timestamp> [executable:|file:]<file> [...]", 5, UpdatePublish),
         ("update-check", "<database index uri> <catalogue index uri> <catalogue.dxb> <catalogue version> [--serve <folder>]", 4, UpdateCheck),
         ("update-database", "<index uri> <catalogue executable> [--serve <folder>]", 2, UpdateDatabase),
         ("update-program", "<update info uri> <catalogue executable> <update folder> [catalogue process id] [--serve <folder>]", 3, UpdateProgram),
         ("db-new", "<file>", 1, DbNew),
         ("db-add-luminaire", "<db> <number> <name> <photometry.ldt|ies> [picture]", 4, DbAddLuminaire),
         ("db-list", "<db>", 1, DbList),
         ("db-show", "<db> <luminaire id>", 2, DbShow),
      };

      private static int Main(string[] args) {
         var command = args.Length > 0 ? Commands.FirstOrDefault(c => c.Name == args[0]) : default;
         if (command.Name == null || args.Length - 1 < command.Count) {
            Console.Error.WriteLine("usage: Example.exe <command> [arguments]");
            foreach (var c in Commands) {
               Console.Error.WriteLine($"  {c.Name} {c.Arguments}");
            }
            return 2;
         }
         command.Run(args.Skip(1).ToArray());
         return 0;
      }
   }
}
