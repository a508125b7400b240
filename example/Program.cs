// The program's start: one short command per job, each calling the project's real classes on the
// files named on its command line and printing what comes back.
namespace Example {
   internal static partial class Program {
      /// <summary>
      /// Each job gets only the arguments after the command name, because Main drops args[0] before
      /// calling it.
      /// </summary>
      private delegate void Job(string[] args);

      /// <summary>
      /// The first argument is matched exactly, case-sensitively, against Name, and FirstOrDefault
      /// takes the first match, so a repeated name would never reach its later entry. Count is the
      /// least number of arguments a job needs after the name, and Main checks it before Run:
      /// "spot" needs 3 (a beam angle and two files), while "maintenance" needs 0. Optional
      /// arguments past Count are checked by the job itself. Arguments is text that only Usage
      /// prints.
      /// </summary>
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
         ("db-lamps", "<db> [add <name> <flux> <power>]", 1, DbLamps),
         ("db-regions", "<db> [add <name> <country code> [...]]", 1, DbRegions),
         ("db-groups", "<db> [add <name> [luminaire id]]", 1, DbGroups),
         ("db-accessories", "<db> [add <number> <name> [luminaire id]]", 1, DbAccessories),
         ("db-attributes", "<db> <luminaire id> [<name> <value>]", 2, DbAttributes),
         ("pdf", "<db> <luminaire id> <out.pdf> [lcid] [--group1] [--group2]", 3, Pdf),
         ("pdf-article", "<article.json> <manufacturer.json> <out.pdf> [lcid]", 3, PdfOfArticle),
         ("export-models", "<db> <luminaire id> <folder> [ldt|ies|both] [pattern] [G0 rotation]", 3, ExportModels),
         ("translations-export", "<db> <out.csv> [language id ...]", 2, TranslationsExport),
         ("translations-import", "<db> <in.csv> [--overwrite] [--fill <template language>] | <db> <criteria.txt>", 2, TranslationsImport),
         ("ldt-export", "<db> <luminaire id> <folder>", 3, LdtExport),
         ("ldt-absolute", "<db> <luminaire id>", 2, LdtAbsolute),
         ("photometry-correct", "<in.ldt|ies> <out> [relative-to-absolute [lor tolerance %]|itable|rotate]", 2, PhotometryCorrect),
         ("ldc-image", "<db> <luminaire id> <out.png|out.bmp>", 3, LdcImage),
         ("article-file", "<db> <luminaire id> <file[.soap]> | <file[.soap]>", 1, ArticleFile),
         ("modify", "<db> <luminaire id> <modification id> | <db> <luminaire id> add <node id> <name>", 3, Modify),
         ("settings", "<file> [<key> <value> | import <file> [brand] | brand <name>]", 1, Settings),
         ("licence", "<key>", 1, Licence),
         ("db-script", "<db> <script.sql>", 2, DbScript),
         ("db-upgrade", "<db> <template db> [last opened version]", 2, DbUpgrade),
         ("db-compare", "<template db> <db> [--add-missing] [log.rtf|log.txt]", 2, DbCompare),
         ("uld", "<db> <luminaire id> <out.uld>", 3, Uld),
         ("uld-bytes", "<db> <luminaire id>", 2, UldBytes),
         ("uld-zip", "<db> <luminaire id> <out.zip>", 3, UldZip),
         ("uld-check", "<db> <luminaire id>", 2, UldCheck),
         ("uld-send", "<db> <luminaire id>", 2, UldSend),
         ("show-image", "<db> <luminaire id> [seconds]", 2, ShowImage),
         ("grid-filter", "<db> <text>", 2, GridFilter),
         ("download", "<url> <file|-> [--proxy <host:port>] [--serve <folder>]", 2, Download),
         ("db-users", "<settings file> [create <name> <password> | password <name> <password> | delete <name>]", 1, DbUsers),
      };

      /// <summary>
      /// Exits with 0 when a job returns and with 2 when the command is unknown or has too few
      /// arguments. An exception from a job is not caught here.
      /// </summary>
      private static int Main(string[] args) {
         // With no arguments, or a name that is not in the table, this gives the default tuple,
         // whose Name is null. The next line tests that null.
         var command = args.Length > 0 ? Commands.FirstOrDefault(c => c.Name == args[0]) : default;
         // args.Length - 1 counts the arguments after the name: "tm33 in.xml" gives 1, which is
         // less than 2, so the usage is printed. Extra arguments are not refused here.
         if (command.Name == null || args.Length - 1 < command.Count) {
            return Usage();
         }
         // After Skip(1), args[0] inside a job is its own first argument, not the command name.
         command.Run(args.Skip(1).ToArray());
         return 0;
      }

      /// <summary>Prints the usage; a job whose arguments don't fit ends with <c>Environment.Exit(Usage())</c>.</summary>
      private static int Usage() {
         // The usage goes to standard error, with one line per command in table order.
         Console.Error.WriteLine("usage: Example.exe <command> [arguments]");
         foreach (var c in Commands) {
            Console.Error.WriteLine($"  {c.Name} {c.Arguments}");
         }
         // Main returns this exit code as it is, and jobs that refuse their own arguments pass it
         // to Environment.Exit.
         return 2;
      }
   }
}
