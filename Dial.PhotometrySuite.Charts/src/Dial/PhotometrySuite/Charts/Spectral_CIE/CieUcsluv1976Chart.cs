/*
 * Renders the CIE 1976 UCS (u′, v′) chromaticity diagram by reusing the 1960 chart's drawing
 * sequence and replacing only its two virtual steps: building the plot with locus, black-body
 * curve and points, and rasterizing the colour background. The inherited Create and
 * DrawCoordinateSystem call these overrides, so layout, legend, clipping and frame stay the same
 * as in the 1960 chart.
 */
using System.Collections.Generic;
using System.Linq;
using Dial.PhotometrySuite.Charts;
using Dial.PhotometrySuite.Charts.Basics;
using Dial.PhotometrySuite.Charts.DataInterface;
using Dial.PhotometrySuite.Charts.Public;
using Dial.PhotometrySuite.Core.DataInterface;
using Dial.PhotometrySuite.Core.MathFunctions;
using Dial.PhotometrySuite.Core.Public;

namespace Dial.PhotometrySuite.Charts.Spectral_CIE
{
   internal class CieUcsluv1976Chart : CieUcs1960Chart, ICieUcsLuv1967Chart
   {
      public CieUcsluv1976Chart(IPhotometryData data, IList<CieUvUcs> coordinates, ICieChromaticityChartSettings settings)
         : base(data, coordinates, settings) { }

      /// <summary>
      /// The locus curve keeps the name "CIE UCS" because the inherited DrawCoordinateSystem looks
      /// it up by that text.
      /// </summary>
      protected override LinePlot CreatePlot()
      {
         var samples = new System.Collections.ObjectModel.ObservableCollection<LinePlotSample>();
         foreach (var xyz in CieStandards.ColorSpace1976)
            samples.Add(new LinePlotSample(xyz.X, xyz.Y, DialColors.Transparent, SampleVisualisation.Off));

         // Abscissa 0 to 0.7 in 7 steps of 0.1; the vertical axis runs 0 to 0.6 in 6 steps of 0.1,
         // the span the background raster covers.
         var xAxis = new Axis(
            0.0, 0.7,
            7, 7,
            UcsSettings.TextForAbcissa, 1,
            ScaleMode.Automatic);

         var linePlot = new LinePlot(
            new Axis(0.0, 0.6,
                     6, 8,
                     UcsSettings.TextForMajorAxis, 2,
                     ScaleMode.Automatic),
            xAxis);

         var style = Gfx.StrokeAndFillStyle(Settings.CoordSysWidth, DialColors.Transparent, DialColors.Transparent);
         var curve = new Curve(samples, linePlot.MajorAxis, "CIE UCS", style, isPolygon: true);
         linePlot.AddNewCurve(curve);

         if (UcsSettings.DrawBlackBody)
         {
            var blackBodySamples =
               new System.Collections.ObjectModel.ObservableCollection<LinePlotSample>();
            foreach (var xyz in CieStandards.BlackBody)
            {
               var ucs1960 = Data.Cie15SpectralCalculations.GetCie1960UcsCoordinates(xyz);
               // Black-body points go from XYZ to 1960 u, v and then to 1976 u′, v′ so they match
               // the 1976 locus.
               var ucsLuv = Data.Cie15SpectralCalculations.GetCie1976UcsLuvCoordinates(ucs1960);
               blackBodySamples.Add(new LinePlotSample(ucsLuv.U, ucsLuv.V, UcsSettings.BlackBodyPenColor, SampleVisualisation.Off));
            }

            style = Gfx.StrokeAndFillStyle(Settings.CoordSysWidth * 2, UcsSettings.BlackBodyPenColor, DialColors.Transparent);
            linePlot.AddNewCurve(new Curve(blackBodySamples, linePlot.MajorAxis, "Plankscher Strahler", style, isPolygon: false));
         }

         foreach (var ucs in Coordinates)
            linePlot.Points.Add(new LinePlotSample(ucs.U, ucs.V, DialColors.Black, SampleVisualisation.Symbol));
         return linePlot;
      }

      protected override byte[] CreateBackround(int width, int height)
      {
         var calculator = Data.Cie15SpectralCalculations;
         var pixel = new SkiaSharp.SKColor[width * height];

         var deltaU = 0.7 / width;
         // The image covers v′ from 0 to 0.6 to match the taller vertical axis.
         var deltaV = 0.6 / height;

         for (var row = 1; row <= height; row++)
         {
            var v = row * deltaV;
            for (var col = 0; col < width; col++)
            {
               var u = col * deltaU;
               // v′ equals 1.5 × v, so dividing turns each v′ back into 1960 v before the 1960
               // inverse is applied; v′ 0.45 becomes v 0.3. u′ equals u and passes unchanged, and
               // the largest v fed in is 0.4, which keeps the inverse's denominator positive.
               var xyz = GetXyFromUv1960(u, v / 1.5); // Bereich auf 0 .. 0.4 strecken
               var color = calculator.GetRgbColorFromCie(xyz);

               pixel[(height - row) * width + col] = (uint)color;
            }
         }

         return BitmapFactory.GetBitmapFromPixelAsByteArray(width, height, pixel.Select(skColor => new DialColorWrapper(skColor.ToString())).ToArray());
      }
   }
}
