/*
 * Creates Unified Luminaire Data (ULD) files for a luminaire loaded from a database and checks
 * them by reading them back. Each command opens a DBA connection scope and loads the luminaire
 * with its user properties through UldArticle. It then has ULDEngine write the ULD to a file or a
 * byte array, export a zip with one ULD per equipment, check photometries, or send the ULD to the
 * host's project. Written output is reopened with ULDCreator and printed through PrintUld and
 * Size. UldSend finds out whether a send failed by reading only the text the engine added to its
 * log since the last send.
 */
using System.Globalization;
using System.IO.Compression;
using Dial.Dialux.LuminaireDataTools;
using Dial.Dialux.UnifiedLuminaireData;
using Structure;
using File = System.IO.File;

#pragma warning disable SYSLIB0011
namespace Example {
   internal static partial class Program {
      /// <summary>Writes a luminaire's ULD file and prints what it holds, read back.</summary>
      private static void Uld(string[] args) {
         using var scope = new DbaConnectionScope(new DBA(args[0]));
         // The old file is removed first so that File.Exists afterwards reflects only this call; a
         // missing file is then read as the engine's refusal.
         File.Delete(args[2]);
         ULDEngine.CreateULDAndSaveToFile(UldArticle(scope.Dba, args[1]), args[2]);
         if (!File.Exists(args[2])) {
            Console.WriteLine("Refused:          the luminaire has an invalid photometry");
            return;
         }
         Console.WriteLine($"Written:          {args[2]} ({new FileInfo(args[2]).Length} bytes)");
         // The cast is needed because PrintUld reads members of IProductDisp6.
         PrintUld((IProductDisp6)new ULDCreator().CreateFromFile(args[2]));
      }

      /// <summary>The ULD as bytes, read back.</summary>
      private static void UldBytes(string[] args) {
         using var scope = new DbaConnectionScope(new DBA(args[0]));
         // A null array takes the place of the missing file in Uld as the sign of refusal.
         var bytes = ULDEngine.CreateULDAndReturnSafearray(UldArticle(scope.Dba, args[1]));
         if (bytes == null) {
            Console.WriteLine("Refused:          the luminaire has an invalid photometry");
            return;
         }
         Console.WriteLine($"ULD bytes:        {bytes.Length}");
         PrintUld((IProductDisp6)new ULDCreator().CreateFromSafearray(bytes));
      }

      /// <summary>One ULD per equipment in a zip; the zip's name is the ULD file-name pattern.</summary>
      private static void UldZip(string[] args) {
         var zip = Path.GetFullPath(args[2]);
         // The option is set before the export runs so the exporter names its output after the
         // zip; for "out/Lum.zip" the pattern is "Lum".
         ToolSettingsAccess.SetOption("UldFileNamePattern", Path.GetFileNameWithoutExtension(zip));
         var dba = new DBA(args[0]);
         using (new DbaConnectionScope(dba)) {
            // The exporter writes into the zip's folder, and the connection scope closes before
            // the archive is opened below.
            new UldZipExporter(dba, Path.GetDirectoryName(zip)).ExportUldForEachEquipment(int.Parse(args[1], CultureInfo.InvariantCulture));
         }
         using var archive = ZipFile.OpenRead(zip);
         foreach (var entry in archive.Entries) {
            Console.WriteLine($"Entry:            {entry.FullName} ({entry.Length} bytes)");
         }
         Console.WriteLine($"Zip:              {zip}, {archive.Entries.Count} ULD(s)");
      }

      /// <summary>The photometry checks on the luminaire's LEOs and on an unreadable, flagged photometry.</summary>
      private static void UldCheck(string[] args) {
         using var scope = new DbaConnectionScope(new DBA(args[0]));
         var article = scope.Dba.GetLuminaireUsingFileCache(int.Parse(args[1], CultureInfo.InvariantCulture));
         Console.WriteLine($"Luminaire:        invalid photometries {ULDEngine.HasArticleInvalidPhotometries(article)}");
         foreach (var leo in ULDEngine.GetDataItems(article).SelectMany(d => d.LEOList)) {
            PrintCheck(leo);
         }
         // This photometry file is built in memory rather than read from the database, so both
         // checks also run on content that cannot be parsed as photometry.
         var broken = new Structure.File("broken.ldt", System.Text.Encoding.ASCII.GetBytes("no photometry"));
         broken.Infos.Add(new Information { InformationTypeID = 46 });
         PrintCheck(new LEO { LightEmittingSurface = new PhotometricGeometry { LDC = broken } });
      }

      private static void PrintCheck(LEO leo) {
         var ldc = leo.LightEmittingSurface.LDC;
         // ldc?. guards the file name against a null LDC; the first check takes the whole LEO and
         // the second takes the file alone.
         Console.WriteLine($"LEO photometry:   {ldc?.FileName}: invalid {ULDEngine.HasLeoInvalidPhotometry(leo)}, flagged invalid {ULDEngine.IsInvalidPhotometryFile(ldc)}");
      }

      /// <summary>Sends the ULD to the host's project: as it is, with the last equipment selected, and as a test ULD.</summary>
      private static void UldSend(string[] args) {
         using var scope = new DbaConnectionScope(new DBA(args[0]));
         var article = UldArticle(scope.Dba, args[1]);
         var log = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "DIALux", System.Windows.Forms.Application.ProductName + "UldEngine.log");
         // The log's current length is recorded before sending so that only text written by this
         // send is searched for errors; a missing log counts as 0.
         var logLength = File.Exists(log) ? new FileInfo(log).Length : 0;
         ULDEngine.CreateULDAndSendToProject(article);
         Console.WriteLine($"Sent:             luminaire {article.ID}");
         // The returned length becomes the starting point for the second send, so that send's
         // errors are kept apart from the first one's.
         logLength = PrintHostSide(log, logLength);
         var equipment = article.GetEquipments().Last();
         ULDEngine.CreateULDAndSendToProjectWithSelectedEquipment(article, equipment);
         Console.WriteLine($"Sent:             luminaire {args[1]} with equipment {equipment.ID} ({equipment}) first");
         PrintHostSide(log, logLength);
         // The test send is reported only when it throws; its log text is not read.
         try {
            ULDEngine.CreateTestULDAndSendToProject(article);
         }
         catch (Exception e) {
            Console.WriteLine($"Sent:             test ULD");
            Console.WriteLine($"Host received:    nothing ({e.GetType().Name}: {e.Message})");
         }
      }

      /// <summary>The engine logs a failed send: what it logged since logLength.</summary>
      private static long PrintHostSide(string log, long logLength) {
         var text = File.Exists(log) ? File.ReadAllText(log) : string.Empty;
         // The start is clamped to the text length, so a log that became shorter yields no lines.
         // Substring(14) removes the 14-character "Errormessage: " prefix. For example, with
         // logLength 100 and a 150-character log, only characters 100 to 149 are searched.
         var errors = text.Substring((int)Math.Min(logLength, text.Length)).Split('\n').Where(l => l.StartsWith("Errormessage: ")).ToList();
         Console.WriteLine(errors.Count == 0 ? "Host received:    the ULD" : $"Host received:    nothing ({string.Join("; ", errors.Select(e => e.Substring(14).Trim()))}, see {log})");
         // The full length is returned as the offset for the next call.
         return text.Length;
      }

      /// <summary>A luminaire with its user properties (search attributes, texts, accessories).</summary>
      private static Article UldArticle(DBA dba, string id) {
         var article = dba.GetLuminaireUsingFileCache(int.Parse(id, CultureInfo.InvariantCulture));
         // User properties are filled in before the ULD is built so they are written into it;
         // PrintUld lists them at the end.
         dba.UserPropertyProvider.SetUserProperties(article);
         return article;
      }

      private static void PrintUld(IProductDisp6 product) {
         var filters = (IFilterControllerDisp)product.FilterController;
         // Index 0 is the first entry of each per-language array, and a null filter controller
         // prints as 0 filters.
         Console.WriteLine($"Product:          {product.ArticleID} {product.ArticleNo[0]} {product.ArticleName[0]}, {filters?.NrFilterObj ?? 0} filter(s)");
         foreach (IDataItemDisp8 dataItem in product.DataItem) {
            Console.WriteLine(Invariant($"Data item:        {Size(dataItem.Size)} m, {dataItem.NrLightEmittingObj} LEO, {dataItem.NrEmergencyLightEmittingObj} emergency LEO"));
            foreach (ILightEmittingObjDisp8 leo in dataItem.GetLeos()) {
               // Appending a space and then trimming prints "A " for the name "A" and nothing for
               // a null or blank name, so the size text follows without a gap either way.
               Console.WriteLine(Invariant($"  LEO {leo.ID,-11} {(leo.Name + " ").TrimStart()}{Size(leo.Size)} m at {Size(leo.Position)} m, rotated {Size(leo.Rotation)} deg, {leo.NrLampData} lamp data"));
               foreach (LampDataClass lampData in leo.LampData) {
                  Console.WriteLine(Invariant($"  Lamp data:      {lampData.NoLamps} x {lampData.Name[0]}, {lampData.TotalFlux} lm, {lampData.TotalLoad} W, {lampData.ColorTemperature} K"));
               }
            }
         }
         foreach (UserDefinedProperty property in product.UserDefinedProperty) {
            // Values longer than 60 characters are cut to their first 60 followed by "...".
            var value = property.Value.Length > 60 ? property.Value.Substring(0, 60) + "..." : property.Value;
            Console.WriteLine($"User property:    {property.DisplayName} ({property.LanguageId}) = {value}");
         }
      }

      /// <summary>
      /// The values come back as an object array; each is converted to a double and printed with at
      /// most three decimals. For example, {1.5, 0.25, 0} prints as "1.5 x 0.25 x 0".
      /// </summary>
      private static string Size(object values) => string.Join(" x ", ((object[])values).Select(v => Convert.ToDouble(v).ToString("0.###", CultureInfo.InvariantCulture)));
   }
}
