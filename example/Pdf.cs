/*
 * Two commands write a luminaire data sheet as a PDF. Pdf loads the luminaire from a database and
 * hands it with the database and the manufacturer name to PdfCreator. PdfOfArticle skips the
 * database: it deserializes the PDF model and the manufacturer info from JSON files and passes
 * them to PdfDocument. Both log to the console and then print the written file's size.
 */
using System.Globalization;
using Dial.Infrastructure.Logging.Impl;
using Newtonsoft.Json;
using PdfDocument.Model;
using PdfDocument.StructureArticle;
using Structure;
using File = System.IO.File;

namespace Example {
   internal static partial class Program {
      /// <summary>The data sheet of a database luminaire (020 over 003); an error while filling it is logged and no sheet is written.</summary>
      private static void Pdf(string[] args) {
         // The fourth argument counts as a language id only if it is not a flag, so "db 12 out.pdf
         // --group1" leaves lcid at 0.
         var lcid = args.Length > 3 && !args[3].StartsWith("--") ? int.Parse(args[3], CultureInfo.InvariantCulture) : 0;
         using var scope = new DbaConnectionScope(new DBA(args[0]));
         var article = scope.Dba.GetLuminaireUsingFileCache(int.Parse(args[1], CultureInfo.InvariantCulture));
         var creator = new PdfCreator(scope.Dba, new PdfManufacturerInfo { ManufacturerName = article.Manufacturer }, new ConsoleLoggerFactory().Create("pdf"));
         // The group flags are looked for anywhere in the arguments, not at fixed places.
         creator.CreatePdf(article, lcid, args[2], args.Contains("--group1"), args.Contains("--group2"));
         Console.WriteLine($"Written:          {args[2]} ({new FileInfo(args[2]).Length} bytes), {article.GetNumber()} {article.GetName()}, {article.GetLampData().Count} equipment(s)");
      }

      /// <summary>003's data sheet from its own model, read from JSON files.</summary>
      private static void PdfOfArticle(string[] args) {
         var article = JsonConvert.DeserializeObject<PdfArticle>(File.ReadAllText(args[0]));
         var manufacturer = JsonConvert.DeserializeObject<PdfManufacturerInfo>(File.ReadAllText(args[1]));
         using var document = new PdfDocument.PdfDocument(new ConsoleLoggerFactory().Create("pdf-article"));
         // The language id is optional here and defaults to 0.
         document.CreatePdfAndSaveToFile(article, manufacturer, args[2], null, args.Length > 3 ? int.Parse(args[3], CultureInfo.InvariantCulture) : 0);
         Console.WriteLine($"Written:          {args[2]} ({new FileInfo(args[2]).Length} bytes), {article.Number} {article.Name}, {article.Equipment.Count} equipment line(s)");
      }
   }
}
