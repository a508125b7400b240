/*
 * Prints colour results for a two-column spectrum file. The file is parsed as
 * ReadSpectralPhotometry parses it, and the CIE 15 and TM-30 calculators are built directly from
 * the wavelength and value arrays, without a photometry data set. The CIE 15 steps run in a fixed
 * chain: XYZ, then 1960 uv, then 1976 u'v' and CCT, and then the CRI calculation, which needs all
 * three results. TM-30 reuses that CCT.
 */
using System.Globalization;
using Dial.PhotometrySuite.Core.BaseFormat;
using Dial.PhotometrySuite.Core.Public;
using CoreModule = Dial.PhotometrySuite.Core.Module;

namespace Example {
   internal static partial class Program {
      /// <summary>
      /// Reads a two-column spectrum (wavelength in nm, value; '#' starts a comment), puts it on the
      /// 1 nm grid of the colour tables and prints CIE 15 and TM-30 results.
      /// </summary>
      private static void Colour(string[] args) {
         var rows = File.ReadAllLines(args[0])
            .Select(line => line.Split('#')[0].Split(new[] { ' ', '\t', ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
            .Where(columns => columns.Length >= 2)
            .Select(columns => (Lambda: double.Parse(columns[0], CultureInfo.InvariantCulture), Value: double.Parse(columns[1], CultureInfo.InvariantCulture)))
            .ToArray();
         ISpectrumImmutable spectrum = new Spectrum(rows.Select(r => r.Lambda).ToArray(), rows.Select(r => r.Value).ToArray());

         var cie15 = CoreModule.CreateCie15Calculator(spectrum.Wavelengths, spectrum.EmissionValues);
         var xyz = cie15.GetCie1931XyzCoordinates();
         var uv = cie15.GetCie1960UcsCoordinates(xyz);
         var uv1976 = cie15.GetCie1976UcsLuvCoordinates(uv);
         // Here CCT comes from the 1960 uv point. DoCriCalculations needs that CCT together with
         // uv and xyz, so it must follow.
         cie15.TryGetCieCctValue(uv, out var cct);
         cie15.DoCriCalculations(cct, uv, xyz);
         cie15.TryGetCieRa8Value(out var ra);
         Console.WriteLine(Invariant($"x, y:   {xyz.X:F4}, {xyz.Y:F4}"));
         Console.WriteLine(Invariant($"u', v': {uv1976.U:F4}, {uv1976.V:F4}"));
         Console.WriteLine(Invariant($"CCT:    {cct:F0} K"));
         Console.WriteLine(Invariant($"Ra:     {ra:F1}"));
         // Prints the special indices R1 to R14, each read by its number after the CRI
         // calculation.
         for (var i = 1; i <= 14; i++) {
            cie15.TryGetCieColourRenderingValue(i, out var r);
            Console.WriteLine(Invariant($"R{i,-6}{r:F1}"));
         }

         var tm30 = CoreModule.CreateTm30Calculator(spectrum.Wavelengths, spectrum.EmissionValues);
         tm30.DoColourRenditionCalculation(cct);
         tm30.TryGetRfValue(out var rf);
         tm30.TryGetRgValue(out var rg);
         Console.WriteLine(Invariant($"Rf:     {rf:F1}"));
         Console.WriteLine(Invariant($"Rg:     {rg:F1}"));
      }

      /// <summary>
      /// Formats with the invariant culture, so decimals print as "0.3127" rather than "0,3127" in
      /// any locale. Charts and Database use it as well.
      /// </summary>
      private static string Invariant(FormattableString text) => text.ToString(CultureInfo.InvariantCulture);
   }
}
