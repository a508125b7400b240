using System.Collections;
using System.Data;
using System.Drawing.Imaging;
using System.Globalization;
using Dial.PhotometrySuite.Core.Public;
using Dial.PhotometrySuite.Gfx.Factory;
using Structure;
using Structure.PhotometryCorrection.Implementation;
using StructureEnums;
using ChartsModule = Dial.PhotometrySuite.Charts.Module;
using File = System.IO.File;
using ImportModule = Dial.PhotometrySuite.Import.Module;

namespace Example {
   internal static partial class Program {
      /// <summary>
      /// Writes the texts of a database as the host's translation CSV (with BOM): per text its id,
      /// type, type name, DialDefined, sort number and source language, then one column per
      /// language, those of the database and those given.
      /// </summary>
      private static void TranslationsExport(string[] args) {
         var dba = new DBA(args[0]);
         using var scope = new DbaConnectionScope(dba);
         using var table = TranslationTable(dba, args.Skip(2).Select(a => int.Parse(a, CultureInfo.InvariantCulture)));
         var languages = table.Columns.Cast<DataColumn>().Skip(6).Select(c => int.Parse(c.ColumnName, CultureInfo.InvariantCulture)).ToList();
         LdiTableHelper.GetIncompleteLanguages(LdiTableHelper.LanguageDependentTable.LanguageDependentInformation, languages, dba, out var missing);
         LdiTableHelper.HasTableEmptyTranslations(languages, dba, out var empty);
         Helper.ExportCSV(args[1], table, args[0], true);
         Console.WriteLine($"Texts:            {table.Rows.Count} in languages {string.Join(", ", languages)}");
         Console.WriteLine($"Missing in:       {string.Join(", ", missing)}");
         Console.WriteLine($"Empty in:         {string.Join(", ", empty)}");
         Console.WriteLine($"Written:          {args[1]}");
      }

      /// <summary>
      /// Reads a translation CSV into the empty texts (all texts with --overwrite) and saves what
      /// changed; --fill deletes the empty texts of the file's languages and copies the missing ones
      /// from the template language. A file other than .csv holds search-criteria translations,
      /// "criterion;value;language id;translation" per line.
      /// </summary>
      private static void TranslationsImport(string[] args) {
         var dba = new DBA(args[0]);
         using var scope = new DbaConnectionScope(dba);
         if (!args[1].EndsWith(".csv", StringComparison.OrdinalIgnoreCase)) {
            Helper.DetectFileEncoding(args[1], out var encoding);
            Console.WriteLine($"Lines accepted:   {LdiTableHelper.UpdateSearchCriteriaFromFile(args[1], dba, encoding)}");
            return;
         }
         var languages = File.ReadLines(args[1]).First().Split(';').Skip(6).Select(h => h.Trim('"'))
            .Where(h => int.TryParse(h, out _)).Select(h => int.Parse(h, CultureInfo.InvariantCulture)).ToList();
         using var table = TranslationTable(dba, languages);
         var changes = Helper.ImportCSV(args[1], table, false, args.Contains("--overwrite"));
         foreach (var change in changes) {
            var text = new LanguageDependentInformation { ID = change.Id, LangID = change.LanguageId, DialDefined = change.DialDefined, InformationTypeID = change.TypeId, Content = change.NewValue, TypeName = change.TypeName };
            if (!dba.UpdateLanguageDependentInfo(text)) {
               dba.SaveLanguageDependentInformation(text);
            }
            Console.WriteLine($"Changed:          text {change.Id} language {change.LanguageId}: \"{change.OldValue}\" -> \"{change.NewValue}\"");
         }
         Console.WriteLine($"Changes:          {changes.Count}");
         var fill = Array.IndexOf(args, "--fill");
         if (fill > 0 && fill + 1 < args.Length) {
            var template = int.Parse(args[fill + 1], CultureInfo.InvariantCulture);
            var targets = languages.Where(l => l != template).ToList();
            Console.WriteLine($"Empty deleted:    {LdiTableHelper.DeleteEmptyTranslations(targets, dba)}");
            Console.WriteLine($"Filled:           {LdiTableHelper.FillLanguageDependentInfos(targets, template, dba)} from language {template}");
         }
      }

      /// <summary>The host's translation grid: one row per text, one string column per language.</summary>
      private static DataTable TranslationTable(DBA dba, IEnumerable<int> moreLanguages) {
         using var rows = dba.ExecuteDBQuery("SELECT ID, LanguageID, DialDefined, SortNo, LanguageDependentInfoTypeID, Content, CopiedFrom, TypeName FROM LanguageDependentInfo ORDER BY ID, LanguageID");
         var table = new DataTable();
         table.Columns.Add("ID", typeof(int));
         table.Columns.Add("LanguageDependentInfoTypeID", typeof(int));
         table.Columns.Add("TypeName", typeof(string));
         table.Columns.Add("DialDefined", typeof(int));
         table.Columns.Add("SortNo", typeof(int));
         table.Columns.Add("CopiedFrom", typeof(int));
         var languages = rows.Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["LanguageID"])).Concat(moreLanguages).Distinct().OrderBy(l => l);
         foreach (var language in languages) {
            table.Columns.Add(language.ToString(CultureInfo.InvariantCulture), typeof(string));
         }
         foreach (var text in rows.Rows.Cast<DataRow>().GroupBy(r => Convert.ToInt32(r["ID"]))) {
            var first = text.First();
            var row = table.Rows.Add(text.Key, first["LanguageDependentInfoTypeID"], first["TypeName"], first["DialDefined"], first["SortNo"], first["CopiedFrom"]);
            foreach (var translation in text) {
               row[Convert.ToString(translation["LanguageID"], CultureInfo.InvariantCulture)] = translation["Content"];
            }
         }
         return table;
      }

      /// <summary>Writes the LDT files of a luminaire, with its sizes, names and lamps, into a folder.</summary>
      private static void LdtExport(string[] args) {
         using var scope = new DbaConnectionScope(new DBA(args[0]));
         var article = scope.Dba.GetLuminaireUsingFileCache(int.Parse(args[1], CultureInfo.InvariantCulture));
         Directory.CreateDirectory(args[2]);
         var count = Helper.ExportLDT(article, 0, args[2], article.Manufacturer);
         foreach (var file in Directory.GetFiles(args[2], "*.ldt")) {
            var header = File.ReadLines(file).Take(10).ToArray();
            Console.WriteLine($"LDT:              {Path.GetFileName(file)} ({header[0]} / {header[8]} / {header[9]})");
         }
         Console.WriteLine($"Exported:         {count}");
      }

      /// <summary>
      /// Corrects a photometry file: relative to absolute (only within the LOR tolerance if one is
      /// given), the I-table of an absolute file, or turned 180° about C0-C180; by default the first
      /// for relative files and the second for absolute ones.
      /// </summary>
      private static void PhotometryCorrect(string[] args) {
         if (args.Length > 2 && args[2] is not ("relative-to-absolute" or "itable" or "rotate")) {
            Environment.Exit(Usage());
         }
         var input = new Structure.File(Path.GetFileName(args[0]), File.ReadAllBytes(args[0]));
         var modifier = new PhotometryModifier();
         var absolute = modifier.IsAbsolutePhotometry(input);
         var mode = args.Length > 2 ? args[2] : absolute ? "itable" : "relative-to-absolute";
         Console.WriteLine($"Photometry:       {(absolute ? "absolute" : "relative")}, type {Structure.Photometry.GetPhotometryType(input.BinaryContent, input.FileName)}");
         Structure.File output;
         bool done;
         if (mode == "rotate") {
            var working = new WorkingPhotometricObject(input.BinaryContent);
            Console.Write(Invariant($"DFF:              {working.EtaB:F1} % -> "));
            working.Rotate180AroundC0C180();
            Console.WriteLine(Invariant($"{working.EtaB:F1} %"));
            output = new Structure.File(Path.GetFileName(args[1]), working.GetPhotometry(true, Path.GetFileName(args[1])));
            done = true;
         } else if (mode == "itable") {
            done = modifier.TryCorrectITablesInAbsolutePhotometryFile(input, out output);
         } else {
            done = args.Length > 3
               ? modifier.TryConvertRelativeToAbsolute(input, out output, int.Parse(args[3], CultureInfo.InvariantCulture))
               : modifier.TryConvertRelativeToAbsolute(input, out output);
         }
         Console.WriteLine($"Correction:       {mode} {(done ? "done" : "not done")}");
         if (output != null) {
            File.WriteAllBytes(args[1], output.BinaryContent);
            Console.WriteLine(Invariant($"Flux:             {LuminaireFlux(input.BinaryContent):F1} lm -> {LuminaireFlux(output.BinaryContent):F1} lm ({(modifier.IsAbsolutePhotometry(output) ? "absolute" : "relative")})"));
            Console.WriteLine($"Written:          {args[1]}");
         }
      }

      private static double LuminaireFlux(byte[] photometry) {
         using var stream = new MemoryStream(photometry);
         return ImportModule.CreatePhotometryParser(LorReturnMode.CalculatedResult).Parse(stream).Calculations.IntegratedFluxes.Sum;
      }

      /// <summary>
      /// Marks the LDT photometry of a luminaire absolute in the database: the file becomes the
      /// absolute "_abs" file, its relative original is kept as a file of its own.
      /// </summary>
      private static void LdtAbsolute(string[] args) {
         var id = int.Parse(args[1], CultureInfo.InvariantCulture);
         using (var scope = new DbaConnectionScope(new DBA(args[0]))) {
            foreach (var file in LdcFiles(scope.Dba.GetLuminaireUsingFileCache(id))) {
               Console.WriteLine($"Before:           {file.FileName} ({Structure.Photometry.GetPhotometryType(file.BinaryContent, file.FileName)})");
               Structure.Photometry.SetAbsoluteLdtIndicator(file, scope.Dba);
            }
         }
         using (var scope = new DbaConnectionScope(new DBA(args[0]))) {
            foreach (var file in LdcFiles(scope.Dba.GetLuminaireUsingFileCache(id))) {
               Console.WriteLine($"After:            {file.FileName} ({Structure.Photometry.GetPhotometryType(file.BinaryContent, file.FileName)})");
            }
         }
      }

      private static IEnumerable<Structure.File> LdcFiles(Article article) =>
         ULDEngine.GetDataItems(article).SelectMany(d => d.LEOList).Select(l => l.LightEmittingSurface?.LDC).Where(f => f != null);

      /// <summary>The polar light distribution of a luminaire as a picture (PNG, or BMP by its name).</summary>
      private static void LdcImage(string[] args) {
         using var scope = new DbaConnectionScope(new DBA(args[0]));
         var ldc = LdcFiles(scope.Dba.GetLuminaireUsingFileCache(int.Parse(args[1], CultureInfo.InvariantCulture))).First();
         // The host program sets the chart settings the pictures start from.
         Structure.Photometry.PolarLdcSettings = ChartsModule.ChartSettings.CreateForPolarLdc();
         var bmp = args[2].EndsWith(".bmp", StringComparison.OrdinalIgnoreCase);
         using (var image = new Structure.Photometry(ldc.BinaryContent, ldc.FileName).GetPictureAsImage(400, bmp ? GfxFormat.Bmp : GfxFormat.Png)) {
            image.Save(args[2], bmp ? ImageFormat.Bmp : ImageFormat.Png);
            Console.WriteLine($"Picture:          {image.Width} x {image.Height} of {ldc.FileName}, written to {args[2]}");
         }
         using var preview = Helper.GetLdcImage(ldc.BinaryContent, 200);
         Console.WriteLine($"Preview:          {preview?.Width} x {preview?.Height}");
      }

      /// <summary>
      /// Writes a luminaire to a file (SOAP if it is named .soap, else binary) and reads it back;
      /// with the file alone, reads it.
      /// </summary>
      private static void ArticleFile(string[] args) {
         if (args.Length == 2) {
            Environment.Exit(Usage());
         }
         var path = args[args.Length == 1 ? 0 : 2];
         var soap = path.EndsWith(".soap", StringComparison.OrdinalIgnoreCase);
         if (args.Length > 2) {
            using var scope = new DbaConnectionScope(new DBA(args[0]));
            var article = scope.Dba.GetLuminaireUsingFileCache(int.Parse(args[1], CultureInfo.InvariantCulture));
            if (soap) {
               Helper.SerializeSOAP(article, path);
            } else {
               ArticleDeSerializer.Write(article, path);
            }
            Console.WriteLine($"Written:          {path} ({new FileInfo(path).Length} bytes)");
         }
         if (soap) {
            Console.WriteLine($"Read:             {Checked(() => Describe((Article)Helper.DeserializeSOAP(File.ReadAllBytes(path))))}");
            return;
         }
         Console.WriteLine($"Read:             {Describe(ArticleDeSerializer.Read(path))}");
         Console.WriteLine($"Read (binder):    {Describe((Article)Helper.Deserialize(path))}");
      }

      private static string Describe(Article article) =>
         article == null ? "nothing" : Invariant($"{article.ID} {article.GetNumber()} {article.GetName()}, {article.GeometryCombis.Count} LEO, flux {article.GetLuminaireLuminousFlux():F1} lm");

      /// <summary>
      /// Applies a modification (and the modifications it combines) to a copy of a luminaire; "add
      /// node name" first saves a modification renaming that node of the luminaire.
      /// </summary>
      private static void Modify(string[] args) {
         using var scope = new DbaConnectionScope(new DBA(args[0]));
         var article = scope.Dba.GetLuminaireUsingFileCache(int.Parse(args[1], CultureInfo.InvariantCulture));
         int modificationId;
         if (args[2] == "add" && args.Length > 4) {
            var modification = new Modification { ReferenceNodeId = int.Parse(args[3], CultureInfo.InvariantCulture) };
            modification.LangDepInfos.Add(new LanguageDependentInformation { DialDefined = 1, InformationTypeID = (int)LanguageDependentInfoTypes.Name, LangID = 0, Content = args[4] });
            modificationId = scope.Dba.SaveModification(modification, false);
            Console.WriteLine($"Saved:            modification {modificationId} of node {args[3]}");
         } else {
            modificationId = int.Parse(args[2], CultureInfo.InvariantCulture);
         }
         var modified = (Article)article.Clone();
         scope.Dba.GetModification(modificationId, false).ModifyArticle(modified);
         scope.Dba.GetModificationCombi(modificationId, false).ModifyArticle(modified);
         foreach (var (name, luminaire) in new[] { ("Original:", article), ("Modified:", modified) }) {
            var lamp = luminaire.GetDefaultLamp();
            Console.WriteLine($"{name,-18}{luminaire.GetName()} ({Helper.GetLuminaireType(luminaire)}), lamp {lamp?.ID} {lamp?.GetName(0)}");
         }
         modified.DuplicateFakeLamps(scope.Dba);
         Console.WriteLine($"Lamp saved again: {modified.GetDefaultLamp()?.ID} (absolute photometry lamps only; -1 if the save failed)");
      }

      /// <summary>
      /// The host's settings file: lists its keys; "key value" sets one; "import file [brand]" takes
      /// another file's settings, without its licence key, or as a brand's; "brand name" makes a
      /// brand's settings the current ones. A change is saved to the file.
      /// </summary>
      private static void Settings(string[] args) {
         if (File.Exists(args[0])) {
            ToolSettingsAccess.LoadSettings(args[0]);
         }
         if (args.Length > 2) {
            if (args[1] == "import" && args.Length > 3) {
               ToolSettingsAccess.ImportSettings(args[2], args[3]);
            } else if (args[1] == "import") {
               ToolSettingsAccess.ImportSettingsWithoutLicense(args[2]);
            } else if (args[1] == "brand") {
               ToolSettingsAccess.ReStoreBrandSetting(args[2]);
            } else {
               ToolSettingsAccess.SetOption(args[1], args[2]);
            }
            ToolSettingsAccess.SaveSettings(args[0]);
         }
         foreach (var setting in ((ToolSettings)Helper.Deserialize(args[0]))?.Content ?? new Dictionary<string, object>()) {
            var value = setting.Value is IDictionary brands ? "brands " + string.Join(", ", brands.Keys.Cast<object>()) : setting.Value;
            Console.WriteLine($"{setting.Key + ":",-17} {value}");
         }
      }

      /// <summary>
      /// Checks a licence key, "manufacturer-F1-F2-F3-F4-signature" (features in hex). The public key
      /// the signature is checked with is not in the repository: the check fails on every key that
      /// gets that far, a malformed key is refused before.
      /// </summary>
      private static void Licence(string[] args) {
         Console.WriteLine($"Licensee:         {Checked(() => ToolLicense.GetLicensee(args[0]))}");
         Console.WriteLine($"Valid:            {Checked(() => ToolLicense.IsValidLicense(args[0]))}");
         Console.WriteLine($"Feature 1:        {Checked(() => ToolLicense.HasLicenseFeature(args[0], (LicenseFeatures1)1))}");
         Console.WriteLine($"Languages:        {Checked(() => string.Join(", ", ToolLicense.GetLicenseLanguages(args[0])))}");
      }

      private static string Checked<T>(Func<T> check) {
         try {
            return Convert.ToString(check(), CultureInfo.InvariantCulture);
         } catch (Exception e) {
            var cause = e.GetBaseException();
            return $"failed ({cause.GetType().Name}: {cause.Message.Split('\n')[0]})";
         }
      }
   }
}
