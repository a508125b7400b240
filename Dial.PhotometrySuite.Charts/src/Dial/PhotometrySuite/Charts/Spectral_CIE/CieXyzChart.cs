/*
 * Renders the CIE xy chromaticity diagram as a bitmap with the same sequence as the UCS charts:
 * lay out the area of interest, build a LinePlot, wrap it in a LinePlotChart, then draw legend,
 * axes, curves, optional points and frame. Unlike them, all axis limits, steps and digits come
 * from the settings, and the locus and black-body tables are plotted as given without conversion.
 * With FillCurve set, a colour raster of the xy plane is clipped to the locus polygon and drawn
 * under its outline.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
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
   /// <summary>
   /// Creates a chart of the CIE xy chromaticity diagram.
   /// </summary>
   internal class CieXyzChart :
      PhotometryChart,
      ICieXyzChart
   {
      private readonly IList<CieXYZ> _coordinates;
      private readonly ICieChromaticityChartSettings _settings;
      /// <summary>
      /// Assigned in Create; DrawLegend and DrawCoordinateSystem dereference it and can only run
      /// after Create has set it.
      /// </summary>
      private LinePlotChart _linePlotChart;


      public CieXyzChart(IPhotometryData data, IList<CieXYZ> coordinates, ICieChromaticityChartSettings settings) : base(data, settings)
      {
         _settings = settings;
         _coordinates = coordinates;
      }

      public override bool IsAvailable() => true;
      public override void ValidateAndThrow() { }

      public override IBitmapWrapper Create(GfxFormat gfxFormat)
      {
         base.Create(gfxFormat);

         InitializeCanvas();
         // The area of interest has to be set before the axes and background are placed in it; the
         // legend height is taken off the plot height.
         GetCoordinateSystem(GetLegendHeight());

         _linePlotChart = new LinePlotChart(this, CreatePlot(), _settings);

         DrawLegend();
         DrawCoordinateSystem();
         _linePlotChart.RenderCurves();
         if (_settings.DrawHighlights)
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
         // Reserves four frame distances plus one line of normal-size text, converted to pixels.
         return 4 * FrameDistance + Canvas.PtToPx(_settings.FontSizeNormalInPt);
      }

      protected override void GetCoordinateSystem(int legendHeight)
      {
         // The left margin equals the measured width of a sample label, leaving room for the
         // y-axis labels; the rest of the width and all height above the legend form the plot
         // area.
         var abcissaYAxis = MeasureText(StdMeasureText, _settings.FontName, _settings.FontSizeNormalInPt);
         var x0 = new Point2D(System.Convert.ToInt32(abcissaYAxis.Width), 0);
         var coordinateExtension = new Size2D(CanvasWidth - x0.X, CanvasHeight - legendHeight);

         AoI = new AoI(coordinateExtension, x0, _settings.FrameWidth, _settings.DrawFrame);
      }

      protected override void DrawCoordinateSystem()
      {
         _linePlotChart.RenderCoordinateSystem();

         if (!_settings.FillCurve)
            return;

         var strokeStyle = Gfx.StrokeAndFillStyle(_settings.CoordSysWidth, _settings.FrameColor, StdTransparent);
         var background = Gfx.Image(AoI.LeftCorner.X, AoI.LeftCorner.Y,
                                    AoI.Extension.Width, AoI.Extension.Height,
                                    CreateBackground(AoI.Extension.Width, AoI.Extension.Height));

         // Must match the text given to the locus in CreatePlot; First throws if no curve carries
         // it.
         var curve = _linePlotChart.Plot.Curves.First(c => c.Text.Equals("CIE Farbraum"));
         var points = _linePlotChart.GetPointsForCurve(curve).ToArray();

         var polygon = Gfx.Polygon(points, strokeStyle);
         // The clip path limits the background image to the locus; it is registered in the canvas
         // definitions, and the image is added before its outline.
         var clipPath = Gfx.ClipPath("mask", Gfx.Polygon(points));
         background.ClipPath = clipPath;

         Canvas.Childrens.Add(background);
         Canvas.Childrens.Add(polygon);
         Canvas.Definitions.Add(clipPath);
      }

      private LinePlot CreatePlot()
      {
         var samples = new ObservableCollection<LinePlotSample>();

         // X and Y of each table entry become the plot's x and y directly.
         foreach (var xyz in CieStandards.ColorSpace1932)
            samples.Add(new LinePlotSample(xyz.X, xyz.Y, DialColors.Transparent, SampleVisualisation.Off));

         // Both axes come entirely from the settings, whereas the UCS charts use fixed spans.
         var xAxis = new Axis(
            _settings.MinLimitAbcissa, _settings.MaxLimitAbcissa,
            _settings.StepCountAbcissa, _settings.SubStepCountAbcissa,
            _settings.TextForAbcissa, _settings.DigitsAbcissa,
            ScaleMode.Automatic);

         var linePlot = new LinePlot(
            new Axis(
               _settings.MinLimitMajorAxis, _settings.MaxLimitMajorAxis,
               _settings.StepCountMajorAxis, _settings.SubStepCountMajorAxis,
               _settings.TextForMajorAxis, _settings.DigitsMajorAxis,
               ScaleMode.Automatic),
            xAxis);

         var style = Gfx.StrokeAndFillStyle(Settings.CoordSysWidth, DialColors.Transparent, DialColors.Transparent);
         var curve = new Curve(samples, linePlot.MajorAxis, "CIE Farbraum", style, isPolygon: true);
         linePlot.AddNewCurve(curve);

         if (_settings.DrawBlackBody)
         {
            var blackBodySamples = new ObservableCollection<LinePlotSample>();

            // Black-body entries are taken as xy and need no conversion.
            foreach (var xyz in CieStandards.BlackBody)
               blackBodySamples.Add(new LinePlotSample(xyz.X, xyz.Y, _settings.BlackBodyPenColor, SampleVisualisation.Off));

            style = Gfx.StrokeAndFillStyle(Settings.CoordSysWidth * 2, _settings.BlackBodyPenColor, DialColors.Transparent);
            linePlot.AddNewCurve(new Curve(blackBodySamples, linePlot.MajorAxis, "Plank", style, isPolygon: false));
         }

         // Added always, drawn only when DrawHighlights is set.
         foreach (var xyx in _coordinates)
            linePlot.Points.Add(new LinePlotSample(xyx.X, xyx.Y, DialColors.Black, SampleVisualisation.Symbol));

         return linePlot;
      }

      private byte[] CreateBackground(int width, int height)
      {
         var calculator = Data.Cie15SpectralCalculations;
         var pixel = new SkiaSharp.SKColor[width * height];

         // The raster spans x 0 to 0.8 and y 0 to 0.9 across the plot area regardless of the axis
         // limits in the settings, so the colours line up with the axes only when the axes use
         // these spans. A width of 800 gives deltaX 0.001, so column 400 is x 0.4.
         var deltaX = 0.8 / width;
         var deltaY = 0.9 / height;

         // Row 1 is y = deltaY on the bottom image line and the last row is y 0.9 at index 0,
         // since image rows count downward.
         for (var row = 1; row <= height; row++)
         {
            var y = row * deltaY;
            for (var col = 0; col < width; col++)
            {
               var x = col * deltaX;
               // This overload takes x and y directly, so no uv inversion is needed.
               var color = calculator.GetRgbColorFromCie(x, y);

               pixel[(height - row) * width + col] = (uint)color;
            }
         }

         return BitmapFactory.GetBitmapFromPixelAsByteArray(width, height, pixel.Select(skColor => new DialColorWrapper(skColor.ToString())).ToArray());
      }
   }
}
