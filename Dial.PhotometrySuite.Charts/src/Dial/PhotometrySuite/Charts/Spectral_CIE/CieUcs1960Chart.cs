/*
 * Renders the CIE 1960 UCS (u, v) chromaticity diagram as a bitmap: the spectral locus as a closed
 * polygon, an optional black-body curve, and the caller's coordinates as symbol points. Create
 * lays out the area of interest, builds a LinePlot through the virtual CreatePlot and hands it to
 * a LinePlotChart. It then draws legend, axes, curves, points and frame in that order. When
 * FillCurve is set, the axes step also rasterizes a colour image through the virtual
 * CreateBackround and clips it to the locus polygon, so subclasses change the diagram by
 * overriding only those two methods.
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
using Dial.PhotometrySuite.Gfx;
using Dial.PhotometrySuite.Gfx.Factory;
using Dial.PhotometrySuite.Gfx.Interface;
using Dial.PhotometrySuite.Gfx.Interface.Base;

namespace Dial.PhotometrySuite.Charts.Spectral_CIE
{
   internal class CieUcs1960Chart : PhotometryChart, ICieUcs1960Chart
   {
      /// <summary>
      /// Built in Create; DrawLegend and DrawCoordinateSystem dereference it, so they only work
      /// after Create has assigned it.
      /// </summary>
      private LinePlotChart _linePlotChart;

      public CieUcs1960Chart(IPhotometryData data, IList<CieUvUcs> coordinates, ICieChromaticityChartSettings settings) : base(data, settings)
      {
         UcsSettings = settings;
         Coordinates = coordinates;
      }

      protected IList<CieUvUcs> Coordinates { get; }
      protected ICieChromaticityChartSettings UcsSettings { get; }

      public override bool IsAvailable() => true;
      public override void ValidateAndThrow() { }

      public override IBitmapWrapper Create(GfxFormat gfxFormat)
      {
         base.Create(gfxFormat);

         InitializeCanvas();
         // The area of interest must exist before the axes and background are placed in it; the
         // legend height is subtracted from the plot height.
         GetCoordinateSystem(GetLegendHeight());

         _linePlotChart = new LinePlotChart(this, CreatePlot(), UcsSettings);

         DrawLegend();
         DrawCoordinateSystem();
         _linePlotChart.RenderCurves();
         // CreatePlot always adds the coordinates as points, but they are drawn only when
         // DrawHighlights is set.
         if (UcsSettings.DrawHighlights)
            _linePlotChart.RenderPoints();
         DrawFrame();

         return new BitmapWrapper(Canvas.Transform());
      }

      protected override void DrawLegend()
      {
         _linePlotChart.RenderLegend(0);
      }

      protected override int GetLegendHeight()
      {
         // Four frame distances plus one line of normal text converted from points to pixels; for
         // example a frame distance of 5 px and a 16 px font give 36 px.
         return 4 * FrameDistance + Canvas.PtToPx(UcsSettings.FontSizeNormalInPt);
      }

      protected override void GetCoordinateSystem(int legendHeight)
      {
         // The width of a sample label sets the left margin so the y-axis labels fit; on an 800 ×
         // 600 canvas with a 40 px label and a 36 px legend, the plot area starts at x 40 and is
         // 760 × 564.
         var abcissaYAxis = MeasureText(StdMeasureText, UcsSettings.FontName, UcsSettings.FontSizeNormalInPt);
         var x0 = new Point2D(System.Convert.ToInt32(abcissaYAxis.Width), 0);
         var coordinateExtension = new Size2D(CanvasWidth - x0.X, CanvasHeight - legendHeight);

         AoI = new AoI(coordinateExtension, x0, UcsSettings.FrameWidth, UcsSettings.DrawFrame);
      }

      protected override void DrawCoordinateSystem()
      {
         _linePlotChart.RenderCoordinateSystem();

         if (!UcsSettings.FillCurve)
            return;

         var strokeStyle = Gfx.StrokeAndFillStyle(UcsSettings.CoordSysWidth, UcsSettings.FrameColor, StdTransparent);
         var background = Gfx.Image(AoI.LeftCorner.X, AoI.LeftCorner.Y,
                                    AoI.Extension.Width, AoI.Extension.Height,
                                    CreateBackround(AoI.Extension.Width, AoI.Extension.Height));

         // The name must match the text given to the locus in CreatePlot; First throws if no curve
         // carries it.
         var curve = _linePlotChart.Plot.Curves.First(c => c.Text.Equals("CIE UCS"));
         var points = _linePlotChart.GetPointsForCurve(curve).ToArray();

         // The same point list serves twice: as a visible outline in the frame colour and as the
         // clip shape that limits the colour image to the inside of the locus.
         var polygon = Gfx.Polygon(points, strokeStyle);
         var clipPath = Gfx.ClipPath("mask", Gfx.Polygon(points));
         background.ClipPath = clipPath;

         // The image is added before the outline so the outline comes after it, and the clip path
         // goes into the canvas definitions, where the image's clip reference points.
         Canvas.Childrens.Add(background);
         Canvas.Childrens.Add(polygon);
         Canvas.Definitions.Add(clipPath);
      }

      /// <summary>
      /// Inverts the 1960 UCS transform; u 0.2 and v 0.3 give a denominator of 0.4 − 2.4 + 4 = 2,
      /// so x 0.3 and y 0.3. The denominator is zero only at v = (u + 2) / 4, which for u ≥ 0 is
      /// never below 0.5, so the background range up to v 0.4 stays clear of it.
      /// </summary>
      protected CieXYZ GetXyFromUv1960(double u1960, double v1960)
      {
         var x = (3 * u1960) / (2 * u1960 - 8 * v1960 + 4);
         var y = (2 * v1960) / (2 * u1960 - 8 * v1960 + 4);
         return new CieXYZ(x, y, 1);
      }

      protected virtual LinePlot CreatePlot()
      {
         var samples = new System.Collections.ObjectModel.ObservableCollection<LinePlotSample>();

         // The locus table's X and Y are used as u and v.
         foreach (var xyz in CieStandards.ColorSpace1960)
            samples.Add(new LinePlotSample(xyz.X, xyz.Y, DialColors.Transparent, SampleVisualisation.Off));

         // Abscissa 0 to 0.7 in 7 steps of 0.1; the vertical axis below runs 0 to 0.4 in 8 steps
         // of 0.05. CreateBackround uses the same spans, so image and axes line up.
         var xAxis = new Axis(
            0.0, 0.7,
            7, 5,
            UcsSettings.TextForAbcissa, 1,
            ScaleMode.Automatic);

         var linePlot = new LinePlot(
            new Axis(0.0, 0.4,
                     8, 5,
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

            foreach (var xyx in CieStandards.BlackBody)
            {
               // Each black-body point is converted to 1960 u, v so it lands in the same
               // coordinates as the locus.
               var ucs = Data.Cie15SpectralCalculations.GetCie1960UcsCoordinates(xyx);
               blackBodySamples.Add(new LinePlotSample(ucs.U, ucs.V, UcsSettings.BlackBodyPenColor, SampleVisualisation.Off));
            }

            style = Gfx.StrokeAndFillStyle(Settings.CoordSysWidth * 2, UcsSettings.BlackBodyPenColor, DialColors.Transparent);
            linePlot.AddNewCurve(new Curve(blackBodySamples, linePlot.MajorAxis, "Plankscher Strahler", style, isPolygon: false));
         }

         foreach (var ucs in Coordinates)
            linePlot.Points.Add(new LinePlotSample(ucs.U, ucs.V, DialColors.Black, SampleVisualisation.Symbol));

         return linePlot;
      }

      protected virtual byte[] CreateBackround(int width, int height)
      {
         var calculator = Data.Cie15SpectralCalculations;
         var pixel = new SkiaSharp.SKColor[width * height];

         var deltaU = 0.7 / width;
         var deltaV = 0.4 / height;

         // Rows start at 1 so the top image line is exactly v 0.4 and the bottom one v = deltaV;
         // the index is flipped because image rows count downward, so with height 400, row 400
         // lands at index 0.
         for (var row = 1; row <= height; row++)
         {
            var v = row * deltaV;
            for (var col = 0; col < width; col++)
            {
               var u = col * deltaU;
               var xyz = GetXyFromUv1960(u, v);
               var color = calculator.GetRgbColorFromCie(xyz);

               // The calculator's colour is stored as a packed uint in the SKColor array.
               pixel[(height - row) * width + col] = (uint)color;
            }
         }

         // Each pixel is passed to the bitmap factory as a wrapper built from its string form.
         return BitmapFactory.GetBitmapFromPixelAsByteArray(width, height, pixel.Select(skColor => new DialColorWrapper(skColor.ToString())).ToArray());
      }
   }
}
