/*
 * Lists the photometry export models that the importer builds for one database luminaire, printing
 * for each model its target file, geometry, lamp sets and photometry size. The arguments give the
 * connection, luminaire id, target folder and, optionally, the file type, name pattern and G0
 * rotation. The luminaire is loaded inside a connection scope before Importer.Parse builds the
 * models from it.
 */
using System.Globalization;
using Dial.PhotometryExport.Import.Structure;
using Dial.PhotometryExport.Model.Enumerations;
using Structure;

namespace Example {
   internal static partial class Program {
      /// <summary>
      /// The photometry files to export for a database luminaire, from what the export dialog (010)
      /// gives (folder, formats, G0 rotation) and a file name pattern of the host program.
      /// </summary>
      private static void ExportModels(string[] args) {
         // With fewer than four arguments only LDT is exported; "both" combines the two flags, and
         // an unrecognised word gives FileType.None rather than an error.
         var fileType = args.Length < 4 ? FileType.Ldt : args[3] switch { "ldt" => FileType.Ldt, "ies" => FileType.Ies, "both" => FileType.Ldt | FileType.Ies, _ => FileType.None };
         var pattern = args.Length > 4 ? args[4] : "<Article_Number>_<Lamp_Name>";
         var rotation = args.Length > 5 ? Number(args[5]) : 0;
         using var scope = new DbaConnectionScope(new DBA(args[0]));
         var article = scope.Dba.GetLuminaireUsingFileCache(int.Parse(args[1], CultureInfo.InvariantCulture));
         // args[2] is the target folder; the pattern and rotation fall back to the defaults above
         // when they are not given.
         var models = new Importer().Parse(article, fileType, pattern, args[2], rotation);
         foreach (var model in models) {
            Console.WriteLine($"Model:            {model.FilePath} ({model.ExportFileTypes}), {model.Manufacturer}, {model.ArticleNumber} {model.ArticleName}");
            Console.WriteLine(Invariant($"  Geometry:       case {model.CaseShape} {model.CaseWidth} x {model.CaseLength} x {model.CaseHeight} mm, LEO {model.LeoShape} {model.LeoWidth} x {model.LeoLength} mm"));
            Console.WriteLine(Invariant($"  C heights:      {model.HeightC0} / {model.HeightC90} / {model.HeightC180} / {model.HeightC270} mm"));
            foreach (var lampSet in model.EquipmentModels) {
               Console.WriteLine(Invariant($"  Lamp set:       {lampSet.NumberOfLightSources} x {lampSet.LampName}, {lampSet.LampFlux} lm, {lampSet.LampPower} W, {lampSet.ColorTemperature}, CRI {lampSet.ColorRenderingIndex}, system {lampSet.TotalSystemPower} W"));
            }
            // PhotometryData may be null, and then the byte count prints empty.
            Console.WriteLine(Invariant($"  Photometry:     {model.PhotometryData?.Length} bytes, G0 rotation {model.G0Rotation}°"));
         }
         Console.WriteLine($"Models:           {models.Count}");
      }
   }
}
