/*
 * LDT or IES photometry files are read through ReadPhotometry and then used in one of three ways.
 * Photometry prints values that Core computes. PhotometryConvert writes the data in the format
 * named by the output extension. Spot interpolates a spot distribution from several sample files.
 * ReadPhotometry first detects the type from the content and then parses the same open stream.
 */
using System.Globalization;
using System.Text;
using Dial.PhotometrySuite.Core.Public;
using Dial.PhotometrySuite.Import.Public;
using CoreModule = Dial.PhotometrySuite.Core.Module;
using ExportModule = Dial.PhotometrySuite.Export.Module;
using ImportModule = Dial.PhotometrySuite.Import.Module;

namespace Example {
   internal static partial class Program {
      /// <summary>Detects the file type and parses an LDT or IES file.</summary>
      private static IPhotometryData ReadPhotometry(string path) {
         using var stream = File.OpenRead(path);
         // The detector and the parser are given the same stream; the detected type is only
         // printed, and the parser is not told it.
         var type = ImportModule.CreateFileTypeDetector().GetPhotometryTypeByContent(stream);
         Console.WriteLine($"File:             {Path.GetFileName(path)} ({type})");
         return ImportModule.CreatePhotometryParser(LorReturnMode.CalculatedResult).Parse(stream);
      }

      /// <summary>Prints what Core computes for a photometry file.</summary>
      private static void Photometry(string[] args) {
         var data = ReadPhotometry(args[0]);
         var calc = data.Calculations;
         var fluxes = calc.IntegratedFluxes;
         Console.WriteLine($"Luminaire:        {data.ArticleDescription} ({data.ArticleNumber})");
         Console.WriteLine($"Symmetry (Isym):  {(int)data.Symmetry}");
         Console.WriteLine($"C x G:            {data.CAngles.Length} x {data.GAngles.Length}");
         Console.WriteLine(Invariant($"Total flux:       {fluxes.Sum:F1} lm"));
         Console.WriteLine(Invariant($"LOR:              {data.LightOutputRatio:P1}"));
         Console.WriteLine(Invariant($"DFF:              {data.DownwardFluxFraction:P1}"));
         Console.WriteLine(Invariant($"Max intensity:    {calc.GetMaxIntensity():F1} cd"));
         // Beam and field angles are read for the C0 and C90 planes. The Try results are not
         // checked, so a failed lookup prints whatever the call left in the out value.
         foreach (var c in new[] { 0.0, 90.0 }) {
            calc.TryGetBeamAngleForCPlane(c, out var beam);
            calc.TryGetFieldAngleForCPlane(c, out var field);
            Console.WriteLine(Invariant($"C{c,-3:F0} beam/field:  {beam:F1}° / {field:F1}°"));
         }
         // There are six zones of 30°, from G0-30 to G150-180, and their fluxes together cover the
         // whole sphere.
         for (var g = 0; g < 180; g += 30) {
            Console.WriteLine(Invariant($"Flux G{g,3}-{g + 30,3}:  {calc.GetFluxZone(g, g + 30, false):F1} lm"));
         }
         Console.WriteLine(fluxes.ToString());
      }

      /// <summary>Reads one format and writes the format the output's extension names.</summary>
      private static void PhotometryConvert(string[] args) {
         var data = ReadPhotometry(args[0]);
         // The extension is compared ignoring case, so "out.IES" gives ASCII IES. Any other
         // extension, ".txt" included, gives LDT in code page 1252.
         var bytes = Path.GetExtension(args[1]).Equals(".ies", StringComparison.OrdinalIgnoreCase)
            ? ExportModule.CreateIesExport().ExportAsByteArray(data, Encoding.ASCII)
            : ExportModule.CreateLdtExport().ExportAsByteArray(data, Encoding.GetEncoding(1252));
         File.WriteAllBytes(args[1], bytes);
         Console.WriteLine($"Written:          {args[1]} ({bytes.Length} bytes)");
      }

      /// <summary>Interpolates a spot distribution for a beam angle from measured samples.</summary>
      private static void Spot(string[] args) {
         var beamAngle = double.Parse(args[0], CultureInfo.InvariantCulture);
         // Each argument after the beam angle is one measured sample file, and each is printed as
         // it is read.
         var samples = args.Skip(1).Select(ReadPhotometry).ToList();
         Console.WriteLine($"Beam angle range: {CoreModule.GetBeamAngleRangeOfSamples(samples)}");
         var spot = CoreModule.GetSpotLdForBeamAngle(samples, beamAngle);
         // The C0 beam angle of the interpolated distribution is printed next to the requested
         // angle so the two can be compared.
         spot.Calculations.TryGetBeamAngleForCPlane(0, out var result);
         Console.WriteLine(Invariant($"Interpolated:     {result:F1}° (asked {beamAngle:F1}°)"));
      }
   }
}
