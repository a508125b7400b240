/*
 * Draws an isolux chart: a top view of an XLength by YLength metre area showing curves of equal
 * illuminance from one luminaire, along with a body marker, a metre grid, plane direction labels
 * and a legend. The constructor fills any unset settings, builds the calculation grid and reads
 * the intensity factor. Create then fixes the pixel area and the pixel-per-metre factors, places
 * the luminaire coordinate system, computes illuminance at every grid point, and hands the grid
 * and each threshold to MarchingSquares, which returns line segments to draw. The settings object
 * is shared state: defaults, thresholds and plane styles are written back into it, and the i-th
 * threshold is drawn with the i-th PlaneConfiguration entry.
 */
using Dial.PhotometrySuite.Charts.DataInterface;
using Dial.PhotometrySuite.Charts.Public;
using Dial.PhotometrySuite.Core;
using Dial.PhotometrySuite.Core.DataInterface;
using Dial.PhotometrySuite.Core.MathFunctions;
using Dial.PhotometrySuite.Core.Public;
using Dial.PhotometrySuite.ErrorHandling.Public;
using Dial.PhotometrySuite.Gfx.Factory;
using Dial.PhotometrySuite.Gfx.Interface;
using Dial.PhotometrySuite.Gfx.Interface.Base;
using SkiaSharp;
using System;
using System.Collections.Generic;

namespace Dial.PhotometrySuite.Charts.Isolux
{
    /// <summary>
    /// Chart whose geometry is in metres (grid, light centre, axis labels) and whose drawing is in
    /// pixels. The two are linked by _xFactor and _yFactor once GetCoordinateSystem has run.
    /// </summary>
    internal class IsoluxChart : PhotometryChart, IIsoluxChart
    {
        /// <summary>
        /// Read once in the constructor, after any rotation, and multiplied into every illuminance
        /// value.
        /// </summary>
        private readonly double _intensityFactor;
        private readonly TextStyle _legendStyle;
        /// <summary>
        /// Right-aligned counterpart of _legendStyle, used for the Y axis labels, the C180 label
        /// and the light centre height text.
        /// </summary>
        private readonly TextStyle _legendStyleRight;
        private readonly ILightDistributionCalculator _lightDistribution;
        /// <summary>
        /// Prefix for the plane direction labels: "H" for IES files, otherwise "C".
        /// </summary>
        private readonly string _planeLabeling;
        private readonly IIsoluxChartSettings _settings;
        /// <summary>
        /// Grid of sample points whose Values are filled by CreateIlluminanceGrid before any
        /// contour is traced.
        /// </summary>
        private readonly ICalculationGrid _grid;
        /// <summary>
        /// Holds CoordSys3D.Default until SetupLeoCoordSys places it from LumPosition. Illuminance
        /// is only valid after that.
        /// </summary>
        private CoordSys3D _leoCoordSys = CoordSys3D.Default;
        /// <summary>
        /// Pixels per metre along X, which is AoI width divided by XLength. It is zero until
        /// GetCoordinateSystem runs.
        /// </summary>
        private double _xFactor;
        private double _yFactor;

        /// <summary>
        /// Fills unset settings before anything reads them, because the grid is built from XLength,
        /// YLength, XCount and YCount in this constructor.
        /// </summary>
        public IsoluxChart(IPhotometryData data, IIsoluxChartSettings settings) : base(data, settings)
        {
            if (!settings.DefaultValuesAleradyCalculated)
            {
                InitializeDefaultSettings(settings);
            }
            _settings = settings;
            _legendStyle = new TextStyle
            {
                FontSize = _settings.FontSizeNormalInPt,
                FontName = _settings.FontName,
                Background = StdTransparent,
                FontColor = _settings.FontColor,
                FontWeight = FontWeight.Regular,
                TextAlignment = TextAlignment.Left,
                BoxOrigin = BoxOrigin.LeftBottom
            };
            _legendStyleRight = new TextStyle
            {
                FontSize = _settings.FontSizeNormalInPt,
                FontName = _settings.FontName,
                Background = StdTransparent,
                FontColor = _settings.FontColor,
                FontWeight = FontWeight.Regular,
                TextAlignment = TextAlignment.Right,
                BoxOrigin = BoxOrigin.TopRight
            };

            _grid = Core.Module.CreateCalculationGrid(_settings.XLength, _settings.YLength, _settings.XCount, _settings.YCount);
            _planeLabeling = settings.IsPhotometryFileIes ? "H" : "C";
            // The rotation changes the distribution held by Data before Calculations and the
            // intensity factor are read, so both already see the rotated data.
            if (settings.ShouldBeRotated)
            {
                Data.ChangeLightDistribution.RotateZAxisBy(-90);
            }

            _lightDistribution = Data.Calculations;
            _intensityFactor = _lightDistribution.GetIntensityFactor();
        }

        /// <summary>
        /// Reports every problem it finds: a zero or NaN total flux sends an error, an
        /// indirect-only distribution sends a warning, and both can be sent in one call. It returns
        /// true only when neither applies.
        /// </summary>
        public override bool IsAvailable()
        {
            double totalFlux = Data.Calculations.IntegratedFluxes.Sum;
            // double.Equals(double.NaN) is true for a NaN value, unlike the == operator, so this
            // test does catch NaN.
            bool fluxIsZero = totalFlux.Equals(0) || totalFlux.Equals(Double.NaN);
            bool isIndirect = Data.Calculations.IntegratedFluxes.LdcType == LdcType.Indirect;

            if (fluxIsZero)
            {
                Data.MsgHandler.SendMessage(this, new MessageEventArgs(MessageType.ErrorMessage, ExceptionAndMessageStrings.LuminaireFluxIsZeroString));
            }

            if (isIndirect)
            {
                Data.MsgHandler.SendMessage(this, new MessageEventArgs(MessageType.WarningMessage, ExceptionAndMessageStrings.LightDistributionIsIndirectOnlyString));
            }

            return !fluxIsZero && !isIndirect;
        }

        /// <summary>
        /// Checks only the flux, not the indirect case. A zero or NaN flux is thrown as an
        /// IsoluxChartRenderingException wrapping a LuminaireFluxIsZeroException.
        /// </summary>
        public override void ValidateAndThrow()
        {
            double totalFlux = Data.Calculations.IntegratedFluxes.Sum;
            if (!(totalFlux.Equals(0) || totalFlux.Equals(Double.NaN)))
            {
                return;
            }

            var ex = new LuminaireFluxIsZeroException("idOmega", ExceptionAndMessageStrings.LuminaireFluxIsZeroString);

            throw new IsoluxChartRenderingException(string.Empty, ExceptionAndMessageStrings.IsoluxChartRenderIssueString, ex);
        }

        /// <summary>
        /// The order of these steps matters. AoI and the pixel factors must exist before the body
        /// shape is drawn. The luminaire coordinate system must exist before thresholds or grid
        /// values are computed. The grid must be filled before any contour is traced.
        /// </summary>
        public override IBitmapWrapper Create(GfxFormat gfxFormat)
        {
            base.Create(gfxFormat);
            InitializeCanvas();

            GetCoordinateSystem(GetLegendHeight());
            RenderBodyShape();
            DrawCoordinateSystem();

            // Defaults are generated only when none were precomputed and the list is empty. That
            // path also adds one PlaneConfiguration entry per threshold.
            if (!_settings.DefaultValuesAleradyCalculated && _settings.IlluminanceThresholdValues.Count == 0)
            {
                CreateDefaultThresholdValues();
            }
            CreateIlluminanceGrid();

            // Each threshold i reads PlaneConfiguration[i] for its stroke, so that list needs at
            // least as many entries as there are thresholds.
            for (int i = 0; i < _settings.IlluminanceThresholdValues.Count; i++)
            {
                List<Vector3D[]> lineElements = GetLineElements(_settings.IlluminanceThresholdValues[i]);
                RenderCurves(lineElements, _settings.PlaneConfiguration[i]);
            }

            DrawLegend();
            DrawFrame();
            return new BitmapWrapper(Canvas.Transform());
        }

        protected override void DrawLegend()
        {
            // The X set here is replaced by FrameDistance inside DrawPlaneLegend. Only Y is used.
            // For example, a canvas 600 high with a legend height of 50 gives 600 - 12 = 588.
            var p = new Point2D(_settings.LeftScaleWidth, CanvasHeight - GetLegendHeight() / 4);

            DrawPlaneLegend(p);
            DrawAxisLegend();
        }

        /// <summary>
        /// The legend band is five times the normal font size, converted to an integer. For
        /// example, 10 pt gives 50.
        /// </summary>
        protected override int GetLegendHeight()
        {
            return Convert.ToInt32(_legendStyle.FontSize) * 5;
        }

        /// <summary>
        /// The legend height is removed from both the width and the height, after the left and top
        /// scale margins. For example, an 800x600 canvas with legend 50, left 60 and top 40 gives
        /// an area of 690x510.
        /// </summary>
        protected override void GetCoordinateSystem(int legendHeight)
        {
            var size = new Size2D(CanvasWidth - legendHeight - _settings.LeftScaleWidth,
                                 CanvasHeight - legendHeight - _settings.TopScaleHeight);

            AoI = new AoI(size, new Point2D(_settings.LeftScaleWidth, _settings.TopScaleHeight), _settings.FrameWidth, _settings.DrawFrame);

            // Pixels per metre. An area 690 wide showing 10 m gives 69, so 1 / _xFactor is the
            // width of one pixel in metres.
            _xFactor = AoI.Extension.Width / (_settings.XLength);
            _yFactor = AoI.Extension.Height / (_settings.YLength);
            // Must follow the factor assignments, because the off-centre origins in
            // SetupLeoCoordSys are offset by 1 or 2 pixels converted to metres.
            SetupLeoCoordSys();
        }

        protected override void DrawCoordinateSystem() { }

        /// <summary>
        /// For each grid point, takes the direction toward the light centre and its distance. The
        /// value stored is intensity × factor × cos(angle to Z) / distance², the point-source
        /// illuminance law. The value is not rounded, unlike CalculateIlluminance.
        /// </summary>
        private void CreateIlluminanceGrid()
        {
            for (int i = 0; i < _grid.Points.Length; i++)
            {
                Vector3D dirToConsider = _leoCoordSys.Origin - _grid.Points[i];
                double dist = dirToConsider.GetLength();
                Vector3D normalizedDir = Vector3D.Normalize(dirToConsider);
                // Dividing by the length keeps the cosine correct even if Normalize leaves a small
                // length error.
                double cosAngle = normalizedDir * Vector3D.ZAxis / normalizedDir.GetLength();

                double intensityValue = CalculateIntensityValue(normalizedDir, _lightDistribution) * _intensityFactor * cosAngle / (dist * dist);
                _grid.Values[i] = intensityValue;
            }
        }

        /// <summary>
        /// A new MarchingSquares is built over the shared grid for each threshold. Each returned
        /// array is one segment, and only its first two points are drawn.
        /// </summary>
        private List<Vector3D[]> GetLineElements(double illuminanceThresholdValue)
        {
            var squares = new MarchingSquares(_grid);
            return squares.CalculateLineElements(illuminanceThresholdValue);
        }

        /// <summary>
        /// Converts each segment from metres to pixels by scaling with the pixel factors and
        /// shifting by the left scale width and top scale height. Convert.ToInt32 rounds to the
        /// nearest integer, with ties going to even.
        /// </summary>
        private void RenderCurves(List<Vector3D[]> lineElements, PathSettings settings)
        {
            IStrokeAndFillStyle style = Gfx.StrokeAndFillStyle(settings.Width, settings.PathColor, settings.FillColor);
            style.DashArray = Gfx.DashArray(settings.DashStyle.Solid, settings.DashStyle.Gap);

            foreach (var currSegment in lineElements)
            {
                Canvas.Childrens.Add(Gfx.Line(Convert.ToInt32((currSegment[0].X * _xFactor) + _settings.LeftScaleWidth),
                                              Convert.ToInt32(currSegment[0].Y * _yFactor) + _settings.TopScaleHeight,
                                              Convert.ToInt32((currSegment[1].X * _xFactor) + _settings.LeftScaleWidth),
                                              Convert.ToInt32(currSegment[1].Y * _yFactor) + _settings.TopScaleHeight,
                                              style));
            }
        }

        /// <summary>
        /// Draws the luminaire marker at the pixel spot that matches LumPosition: the area centre,
        /// or the middle of the bottom, top, left or right edge. For any other value, the Point2D
        /// keeps its default coordinates.
        /// </summary>
        private void RenderBodyShape()
        {
            Point2D lumPosition = new Point2D();
            switch (_settings.LumPosition)
            {
                case LumPosition.Center:
                    lumPosition.X = AoI.Centre.X;
                    lumPosition.Y = AoI.Centre.Y;
                    break;

                case LumPosition.Bottom:
                    lumPosition.X = AoI.Centre.X;
                    lumPosition.Y = AoI.Extension.Height + AoI.Origin.Y;
                    break;

                case LumPosition.Top:
                    lumPosition.X = AoI.Centre.X;
                    lumPosition.Y = AoI.Origin.Y;
                    break;

                case LumPosition.Left:
                    lumPosition.X = AoI.Origin.X;
                    lumPosition.Y = AoI.Centre.Y;
                    break;

                case LumPosition.Right:
                    lumPosition.X = AoI.Extension.Width + AoI.Origin.X;
                    lumPosition.Y = AoI.Centre.Y;
                    break;
            }
            IStrokeAndFillStyle pen = Gfx.StrokeAndFillStyle(1, DialColors.Black, DialColors.Black);
            // The body is drawn five times its scaled size. For example, a 0.12 m body at 69 px/m
            // gives 0.12 × 69 × 5 = 41.4, which becomes 41 px.
            int dimScalingFactor = 5;
            if (_settings.BodyShape == BodyShape.Circular)
            {
                int bodyDimensionsInPixels = Convert.ToInt32(_settings.XLengthBody * _xFactor * dimScalingFactor);
                Canvas.Childrens.Add(Gfx.Circle(lumPosition,
                    bodyDimensionsInPixels,
                    pen));
            }
            else
            {
                int bodyDimensionsInPixelsX = Convert.ToInt32(_settings.XLengthBody * _xFactor * dimScalingFactor);
                int bodyDimensionsInPixelsY = Convert.ToInt32(_settings.YLengthBody * _yFactor * dimScalingFactor);
                Canvas.Childrens.Add(Gfx.Rectangle(lumPosition.X - bodyDimensionsInPixelsX / 2,
                    lumPosition.Y - bodyDimensionsInPixelsY / 2,
                    bodyDimensionsInPixelsX,
                    bodyDimensionsInPixelsY,
                    pen));
            }
        }

        /// <summary>
        /// Only reached when Z lies outside [-1, 1]. A value above 1 becomes 1, and then fails the
        /// second test. Any value below 1 becomes -1. So for the caller's range, the nearer bound
        /// is used.
        /// </summary>
        private static void ClampZ(ref Vector3D v)
        {
            if (v.Z > 1)
            {
                v.Z = 1;
            }
            if (v.Z < 1)
            {
                v.Z = -1;
            }
        }

        /// <summary>
        /// Places the light centre in metres at LightCenterHeight above the area. Edge positions
        /// sit just inside the edge by one or two pixels' worth of metres. For example, with
        /// YLength 10 and _yFactor 50, Bottom gives Y = 10 - 0.02 = 9.98.
        /// </summary>
        private void SetupLeoCoordSys()
        {
            Vector3D origin = Vector3D.Zero;
            var xAxis = new Vector3D(-90, 1, 0);
            Vector3D yBeforeNorm = new Vector3D(0, 0, -1);

            switch (_settings.LumPosition)
            {
                case LumPosition.Center:
                    origin.X = _settings.XLength / 2;
                    origin.Y = _settings.YLength / 2;
                    origin.Z = _settings.LightCenterHeight;
                    break;

                case LumPosition.Bottom:
                    origin.X = _settings.XLength / 2;
                    origin.Y = _settings.YLength - 1 / _yFactor;
                    origin.Z = _settings.LightCenterHeight;
                    break;

                case LumPosition.Top:
                    origin.X = _settings.XLength / 2;
                    origin.Y = 2 / _yFactor;
                    origin.Z = _settings.LightCenterHeight;
                    break;

                case LumPosition.Left:
                    origin.X = 2 / _xFactor;
                    origin.Y = _settings.YLength / 2;
                    origin.Z = _settings.LightCenterHeight;
                    break;

                case LumPosition.Right:
                    origin.X = _settings.XLength - 2 / _xFactor;
                    origin.Y = _settings.YLength / 2;
                    origin.Z = _settings.LightCenterHeight;
                    break;
            }
            // The third axis argument is the % product of the other two. Intensities depend on
            // this frame through TransformIntoMyCoordSys.
            _leoCoordSys = new CoordSys3D(origin, xAxis, xAxis % yBeforeNorm, yBeforeNorm);
        }

        /// <summary>
        /// Turns a direction into the luminaire's angles and looks up the intensity with bilinear
        /// interpolation. Pass considerRotation as false only for a direction that is already in
        /// the luminaire frame.
        /// </summary>
        private double CalculateIntensityValue(Vector3D normalizedDirection, ILightDistributionCalculator calc,
                                                bool considerRotation = true)
        {
            Vector3D corrDir = normalizedDirection;
            if (considerRotation)
            {
                corrDir = _leoCoordSys.TransformIntoMyCoordSys(normalizedDirection);
            }

            //Vector sollte normalisiert sein, aber fehlerkorrektur
            double phi;
            // Atan2 returns values in (-π, π], so a negative Y needs one 2π shift to put phi in
            // [0, 2π). For example, (0, -1, 0) gives -π/2, which becomes 3π/2, or 270°.
            if (corrDir.Y < 0)
            {
                phi = Math.Atan2(corrDir.Y, corrDir.X);
                for (; phi < 0; phi += Math.PI * 2)
                {
                }
            }
            else
            {
                phi = Math.Atan2(corrDir.Y, corrDir.X);
            }

            // Acos is only defined on [-1, 1]. Rounding can push Z just past a bound, which would
            // otherwise make gamma NaN.
            if (corrDir.Z < -1 || corrDir.Z > 1)
            {
                ClampZ(ref corrDir);
            }
            // A Z of -1 gives gamma 0°, a horizontal direction gives 90°, and a Z of +1 gives
            // 180°.
            double gamma = Math.Acos(-corrDir.Z); // Z is // -Z ... http://de.wikipedia.org/wiki/Kugelkoordinatensystem#Mathematische_Konvention

            return calc.GetIntensity(InterpolationType.BiLinear, phi.ToDegree(), gamma.ToDegree());
        }

        /// <summary>
        /// Lays out one sample line and label per PlaneConfiguration entry from left to right,
        /// wrapping to a new row near the right side of the area. The light centre height text is
        /// then right-aligned at the canvas edge on the last row used.
        /// </summary>
        private void DrawPlaneLegend(Point2D p)
        {
            p.X = FrameDistance;

            // Each sample stroke is 5% of the area width. For example, an area 690 wide gives 34
            // px.
            var width = (int)(AoI.Extension.Width * 0.05);
            // Space reserved on the right, equal to eight font heights in pixels. Only 0.8 of it
            // is subtracted in the wrap test.
            double rightSpace = Canvas.PtToPx(_settings.FontSizeNormalInPt) * 8;

            PathSettings[] dashes = _settings.PlaneConfiguration.ToArray();
            SKSize textMeasure = new SKSize();
            for (int i = 0; i < dashes.Length; i++)
            {
                IStrokeStyle style;
                // Only Dotted entries get a dash array built from their DashStyle. Every other
                // LineType is drawn solid.
                if (dashes[i].LineType == LineType.Dotted)
                {
                    IDashArray dashArray = Gfx.DashArray(dashes[i].DashStyle.Solid, _settings.PlaneConfiguration[i].DashStyle.Gap);
                    style = Gfx.StrokeStyle(1, dashes[i].PathColor, dashArray);
                }
                else
                {
                    style = Gfx.StrokeStyle(1, dashes[i].PathColor);
                }

                Canvas.Childrens.Add(Gfx.Line(p.X, p.Y, p.X + width, p.Y, style));
                p.X += width + FrameDistance;
                // The label shows the entry's Angle value followed by "lx". It is measured first
                // so that the next item starts right after the text.
                textMeasure = MeasureText($"{dashes[i].Angle}lx",
                    _settings.FontName,
                    _settings.FontSizeNormalInPt,
                    FontType.NormalSans,
                    FontWeight.Regular);
                Canvas.Childrens.Add(Gfx.Text($"{dashes[i].Angle}lx", p.X, p.Y, textMeasure.Width, _legendStyle));
                p.X += Convert.ToInt32(textMeasure.Width) + FrameDistance;

                if (p.X >= AoI.Extension.Width - (rightSpace) * 0.8) //0.8 for optical correction in curve
                {
                    p.X = FrameDistance;
                    // A wrapped row starts back at FrameDistance, one font height plus half a line
                    // spacing lower.
                    p.Y += HalfLineSpacing + Canvas.PtToPx(_settings.FontSizeNormalInPt);
                }
            }

            textMeasure = MeasureText($"Light center height: {_settings.LightCenterHeight}m",
                    _settings.FontName,
                    _settings.FontSizeNormalInPt,
                    FontType.NormalSans,
                    FontWeight.Regular);

            Canvas.Childrens.Add(Gfx.Text($"Light center height: {_settings.LightCenterHeight}m", CanvasWidth - FrameDistance, p.Y, textMeasure.Width, _legendStyleRight));
        }

        /// <summary>
        /// Sets the grid spacing in pixels, then draws grid lines and labels according to
        /// LumPosition. The plane direction cross and its labels are drawn for every position.
        /// </summary>
        private void DrawAxisLegend()
        {
            var xAxis = new Point2D();
            var yAxis = new Point2D();
            IStrokeStyle pen = Gfx.StrokeStyle(_settings.CoordSysWidth, DialColors.LightGray);

            xAxis.X = AoI.Extension.Width;
            xAxis.Y = 0;
            yAxis.X = 0;
            yAxis.Y = AoI.Extension.Height;
            int dx;
            // An odd extent uses five steps and an even one uses four, with integer division. For
            // example, 690 gives dx 172 and 691 gives dx 138.
            if (xAxis.X % 2 == 1)
            {
                dx = xAxis.X / 5;
            }
            else
            {
                dx = xAxis.X / 4;
            }
            int dy;
            if (yAxis.Y % 2 == 1)
            {
                dy = yAxis.Y / 5;
            }
            else
            {
                dy = yAxis.Y / 4;
            }

            // The points are reset to pixel corners: xAxis becomes the top-right corner of the
            // area and yAxis the bottom-left. The Draw methods receive them in this order.
            xAxis.X = AoI.Extension.Width + AoI.Origin.X;
            xAxis.Y = AoI.Origin.Y;
            yAxis.X = AoI.Origin.X;
            yAxis.Y = AoI.Extension.Height + AoI.Origin.Y;
            // "10.1m" is measured once as a sample label, and its size is used for every axis and
            // plane label box.
            double minAxisLabel = 10.1;
            SKSize textMeasure = MeasureText($"{minAxisLabel}m",
                                                   _settings.FontName,
                                                   _settings.FontSizeNormalInPt,
                                                   FontType.NormalSans,
                                                   FontWeight.Regular);

            // A transparent stroke with the frame fill colour, used to paint a band in the frame
            // colour next to the area for edge positions.
            var clippingPen = Gfx.StrokeAndFillStyle(1, DialColors.Transparent, _settings.FrameFillColor);

            // A LumPosition outside these five cases draws no grid lines, but DrawCDirections
            // still runs.
            switch (_settings.LumPosition)
            {
                case LumPosition.Center:
                    DrawForLumPositionCenter(xAxis, yAxis, minAxisLabel, dy, dx, pen, textMeasure);
                    break;

                case LumPosition.Top:
                    DrawForLumPositionTop(xAxis, yAxis, minAxisLabel, dy, dx, pen, textMeasure, clippingPen);
                    break;

                case LumPosition.Bottom:
                    DrawForLumPositionBottom(xAxis, yAxis, minAxisLabel, dy, dx, pen, textMeasure, clippingPen);
                    break;

                case LumPosition.Left:
                    DrawForLumPositionLeft(xAxis, yAxis, minAxisLabel, dy, dx, pen, textMeasure, clippingPen);
                    break;

                case LumPosition.Right:
                    DrawForLumPositionRight(xAxis, yAxis, minAxisLabel, dy, dx, pen, textMeasure, clippingPen);
                    break;
            }
            DrawCDirections(textMeasure);
        }

        /// <summary>
        /// Labels show distance from the area centre. They start at half the length, count down by
        /// each pixel step converted to metres, and count up again after passing zero. For example,
        /// YLength 10 with a step of 125 px at 50 px/m gives 5.0, 2.5, 0.0, 2.5, 5.0.
        /// </summary>
        private void DrawForLumPositionCenter(Point2D yAxis, Point2D xAxis, double axisLabel, int dy, int dx,
                                              IStrokeStyle pen, SKSize textMeasure)
        {
            bool alreadySwitched = false;
            bool isFirstItem = true;

            while (yAxis.Y < AoI.Extension.Height)
            {
                if (isFirstItem)
                {
                    axisLabel = Math.Round(_settings.YLength / 2, 1);
                    isFirstItem = false;
                }
                else
                {
                    yAxis.Y += dy;
                    axisLabel = alreadySwitched ? axisLabel + dy / _yFactor : axisLabel - dy / _yFactor;
                    // Zero itself does not switch direction. Only the first negative value is
                    // mirrored with Math.Abs, and from then on the step is added.
                    if (axisLabel < 0 && !alreadySwitched)
                    {
                        alreadySwitched = true;
                        axisLabel = Math.Abs(axisLabel);
                    }
                }

                DrawYGridAndLegend(axisLabel, yAxis, pen, textMeasure);
            }

            alreadySwitched = false;
            isFirstItem = true;
            while (xAxis.X < AoI.Extension.Width)
            {
                if (isFirstItem)
                {
                    axisLabel = Math.Round(_settings.XLength / 2, 1);
                    isFirstItem = false;
                }
                else
                {
                    xAxis.X += dx;
                    axisLabel = alreadySwitched ? axisLabel + dx / _xFactor : axisLabel - dx / _xFactor;
                    if (axisLabel < 0 && !alreadySwitched)
                    {
                        alreadySwitched = true;
                        axisLabel = Math.Abs(axisLabel);
                    }
                }
                DrawXGridAndLegend(axisLabel, xAxis, pen, textMeasure);
            }
        }

        /// <summary>
        /// Same pattern as the centre case, except that the Y labels count up from 0 by dy /
        /// _yFactor. A band the height of one label is painted at the top of the view box.
        /// </summary>
        public void DrawForLumPositionTop(Point2D yAxis, Point2D xAxis, double axisLabel, int dy, int dx,
            IStrokeStyle pen, SKSize textMeasure, IStrokeAndFillStyle clippingPen)
        {
            bool alreadySwitched = false;
            bool isFirstItem = true;

            var x = Convert.ToDouble(AoI.LeftCorner.X);
            var w = Convert.ToDouble(AoI.RightCorner.X);

            // The band starts at the area's left corner X. Its width argument is the right
            // corner's X coordinate, not a difference between the corners.
            Canvas.Childrens.Add(Gfx.Rectangle(x, Canvas.ViewBoxY, w, textMeasure.Height, clippingPen));

            while (yAxis.Y < AoI.Extension.Height)
            {
                if (isFirstItem)
                {
                    axisLabel = 0;
                    isFirstItem = false;
                }
                else
                {
                    yAxis.Y += dy;
                    axisLabel += dy / _yFactor;
                }


                DrawYGridAndLegend(axisLabel, yAxis, pen, textMeasure);
            }
            isFirstItem = true;

            while (xAxis.X < AoI.Extension.Width)
            {
                if (isFirstItem)
                {
                    axisLabel = Math.Round(_settings.XLength / 2, 1);
                    isFirstItem = false;
                }
                else
                {
                    xAxis.X += dx;
                    axisLabel = alreadySwitched ? axisLabel + dx / _xFactor : axisLabel - dx / _xFactor;
                    if (axisLabel < 0 && !alreadySwitched)
                    {
                        alreadySwitched = true;
                        axisLabel = Math.Abs(axisLabel);
                    }
                }
                DrawXGridAndLegend(axisLabel, xAxis, pen, textMeasure);
            }
        }

        /// <summary>
        /// Y labels start at YLength rounded to 0.1 and count down by dy / _yFactor. X labels
        /// mirror around the centre. The band is placed at the right corner's Y.
        /// </summary>
        private void DrawForLumPositionBottom(Point2D yAxis, Point2D xAxis, double axisLabel, int dy, int dx,
            IStrokeStyle pen, SKSize textMeasure, IStrokeAndFillStyle clippingPen)
        {
            bool alreadySwitched = false;
            bool isFirstItem = true;


            var x = Convert.ToDouble(AoI.LeftCorner.X);
            var y = Convert.ToDouble(AoI.RightCorner.Y);
            var w = Convert.ToDouble(AoI.RightCorner.X);

            Canvas.Childrens.Add(Gfx.Rectangle(x, y, w, textMeasure.Height, clippingPen));

            while (yAxis.Y < AoI.Extension.Height)
            {
                if (isFirstItem)
                {
                    axisLabel = Math.Round(_settings.YLength, 1);
                    isFirstItem = false;
                }
                else
                {
                    yAxis.Y += dy;
                    axisLabel -= dy / _yFactor;
                }

                DrawYGridAndLegend(axisLabel, yAxis, pen, textMeasure);
            }
            isFirstItem = true;

            while (xAxis.X < AoI.Extension.Width)
            {
                if (isFirstItem)
                {
                    axisLabel = Math.Round(_settings.XLength / 2, 1);
                    isFirstItem = false;
                }
                else
                {
                    xAxis.X += dx;
                    axisLabel = alreadySwitched ? axisLabel + dx / _xFactor : axisLabel - dx / _xFactor;
                    if (axisLabel < 0 && !alreadySwitched)
                    {
                        alreadySwitched = true;
                        axisLabel = Math.Abs(axisLabel);
                    }
                }
                DrawXGridAndLegend(axisLabel, xAxis, pen, textMeasure);
            }
        }

        /// <summary>
        /// X labels count up from 0 by dx / _xFactor, and Y labels mirror around the centre. The
        /// band runs from the view box's left edge, using the left corner's X as its width.
        /// </summary>
        public void DrawForLumPositionLeft(Point2D yAxis, Point2D xAxis, double axisLabel, int dy, int dx,
            IStrokeStyle pen, SKSize textMeasure, IStrokeAndFillStyle clippingPen)
        {
            bool alreadySwitched = false;
            bool isFirstItem = true;

            var y = Convert.ToDouble(AoI.LeftCorner.Y);
            var x = Convert.ToDouble(AoI.LeftCorner.X);
            var h = Convert.ToDouble(AoI.RightCorner.Y);

            Canvas.Childrens.Add(Gfx.Rectangle(Canvas.ViewBoxX, y, x, h, clippingPen));

            while (yAxis.Y < AoI.Extension.Height)
            {
                if (isFirstItem)
                {
                    axisLabel = Math.Round(_settings.YLength / 2, 1);
                    isFirstItem = false;
                }
                else
                {
                    yAxis.Y += dy;
                    axisLabel = alreadySwitched ? axisLabel + dy / _yFactor : axisLabel - dy / _yFactor;
                    if (axisLabel < 0 && !alreadySwitched)
                    {
                        alreadySwitched = true;
                        axisLabel = Math.Abs(axisLabel);
                    }
                }

                DrawYGridAndLegend(axisLabel, yAxis, pen, textMeasure);
            }
            isFirstItem = true;

            while (xAxis.X < AoI.Extension.Width)
            {
                if (isFirstItem)
                {
                    axisLabel = 0;
                    isFirstItem = false;
                }
                else
                {
                    xAxis.X += dx;
                    axisLabel += dx / _xFactor;
                }
                DrawXGridAndLegend(axisLabel, xAxis, pen, textMeasure);
            }
        }

        /// <summary>
        /// X labels start at XLength rounded to 0.1 and count down by dx / _xFactor, while Y labels
        /// mirror around the centre. The band starts at the right corner's X and uses the view box
        /// width.
        /// </summary>
        public void DrawForLumPositionRight(Point2D yAxis, Point2D xAxis, double axisLabel, int dy, int dx,
            IStrokeStyle pen, SKSize textMeasure, IStrokeAndFillStyle clippingPen)
        {
            bool alreadySwitched = false;
            bool isFirstItem = true;

            var x = Convert.ToDouble(AoI.RightCorner.X);
            var y = Convert.ToDouble(AoI.LeftCorner.Y);
            var h = Convert.ToDouble(AoI.RightCorner.Y);

            Canvas.Childrens.Add(Gfx.Rectangle(x, y, Canvas.ViewBoxWidth, h, clippingPen));

            while (yAxis.Y < AoI.Extension.Height)
            {
                if (isFirstItem)
                {
                    axisLabel = Math.Round(_settings.YLength / 2, 1);
                    isFirstItem = false;
                }
                else
                {
                    yAxis.Y += dy;
                    axisLabel = alreadySwitched ? axisLabel + dy / _yFactor : axisLabel - dy / _yFactor;
                    if (axisLabel < 0 && !alreadySwitched)
                    {
                        alreadySwitched = true;
                        axisLabel = Math.Abs(axisLabel);
                    }
                }
                DrawYGridAndLegend(axisLabel, yAxis, pen, textMeasure);
            }
            isFirstItem = true;

            while (xAxis.X < AoI.Extension.Width)
            {
                if (isFirstItem)
                {
                    axisLabel = Math.Round(_settings.XLength, 1);
                    isFirstItem = false;
                }
                else
                {
                    xAxis.X += dx;
                    axisLabel -= dx / _xFactor;
                }
                DrawXGridAndLegend(axisLabel, xAxis, pen, textMeasure);
            }
        }

        /// <summary>
        /// Draws one horizontal grid line across the area at the given Y. Its label goes
        /// right-aligned, FrameDistance to the left of the area.
        /// </summary>
        private void DrawYGridAndLegend(double axisLabel, Point2D yAxis, IStrokeStyle pen, SKSize textMeasure)
        {
            // Math.Round rounds ties to even before the "F1" format prints one decimal. For
            // example, 2.25 shows as "2.2m".
            axisLabel = Math.Round(axisLabel, 1);

            Canvas.Childrens.Add(Gfx.Line(AoI.Origin.X,
                                          yAxis.Y,
                                          AoI.Extension.Width + AoI.Origin.X,
                                          yAxis.Y,
                                          pen));

            Canvas.Childrens.Add(Gfx.Text($"{axisLabel:F1}m",
                                 AoI.Origin.X - FrameDistance,
                                 yAxis.Y,
                                 textMeasure.Width,
                                 _legendStyleRight));
        }

        /// <summary>
        /// Draws one vertical grid line from the top to the bottom of the area at the given X. Its
        /// label goes half a label height below the bottom edge.
        /// </summary>
        private void DrawXGridAndLegend(double axisLabel, Point2D xAxis, IStrokeStyle pen, SKSize textMeasure)
        {
            axisLabel = Math.Round(axisLabel, 1);
            Canvas.Childrens.Add(Gfx.Line(xAxis.X,
                                          AoI.Origin.Y,
                                          xAxis.X,
                                          AoI.Extension.Height + AoI.Origin.Y,
                                          pen));

            Canvas.Childrens.Add(Gfx.Text($"{axisLabel:F1}m",
                                xAxis.X,
                                AoI.Extension.Height + AoI.Origin.Y + textMeasure.Height / 2f,
                                textMeasure.Width,
                                _legendStyle));
        }

        /// <summary>
        /// Always draws the plane cross through the area centre, whatever LumPosition is. The
        /// labels are 0 on the right, 90 on top, 180 on the left and 270 at the bottom, each with
        /// the H or C prefix.
        /// </summary>
        private void DrawCDirections(SKSize textMeasure)
        {
            IStrokeStyle pen = Gfx.StrokeStyle(1, DialColors.Gray);
            Canvas.Childrens.Add(Gfx.Line(AoI.Origin.X,
                                         AoI.Centre.Y,
                                         AoI.Extension.Width + AoI.Origin.X,
                                         AoI.Centre.Y,
                                         pen));

            Canvas.Childrens.Add(Gfx.Line(AoI.Centre.X,
                                        AoI.Origin.Y,
                                        AoI.Centre.X,
                                        AoI.Extension.Height + AoI.Origin.Y,
                                        pen));

            Canvas.Childrens.Add(Gfx.Text(_planeLabeling + "270",
                                          AoI.Centre.X,
                                          AoI.Extension.Height + AoI.Origin.Y + textMeasure.Height / 2f,
                                          textMeasure.Width,
                                          _legendStyle));

            Canvas.Childrens.Add(Gfx.Text(_planeLabeling + "90",
                                          AoI.Centre.X,
                                          AoI.Origin.Y - textMeasure.Height / 4f - FrameDistance,
                                          textMeasure.Width,
                                          _legendStyle));

            Canvas.Childrens.Add(Gfx.Text(_planeLabeling + "0",
                                          AoI.Origin.X + AoI.Extension.Width + FrameDistance,
                                          AoI.Centre.Y,
                                          textMeasure.Width,
                                          _legendStyle));

            // Right-aligned so that the text ends FrameDistance left of the area, in the same way
            // as the Y axis labels.
            Canvas.Childrens.Add(Gfx.Text(_planeLabeling + "180",
                                          AoI.Origin.X - FrameDistance,
                                          AoI.Centre.Y,
                                          textMeasure.Width,
                                          _legendStyleRight));
        }

        /// <summary>
        /// Picks three illuminance levels by sampling grid indices and appends them to the
        /// settings. It then adds black, blue and red solid styles for them. Retries skip zero
        /// values and values equal to an earlier level, but if a scan ends without success, its
        /// last value is added anyway.
        /// </summary>
        private void CreateDefaultThresholdValues()
        {
            int defLineThickness = 1;
            // Base index is YCount rounded up to half, times XCount. For example, YCount 41 gives
            // 21, and with XCount 41 the base is 861. With XCount 41, xOffset is 10.
            int yOffset = _settings.YCount % 2 == 1 ? ((_settings.YCount - 1) / 2) + 1 : _settings.YCount / 2;
            yOffset *= _settings.XCount;
            int xOffset = _settings.XCount % 2 == 1 ? (_settings.XCount - 1) / 4 : _settings.XCount / 4;

            double illuminance = CalculateIlluminance(yOffset, xOffset);

            // The second sample is three quarters along, at 861 + 30 in the example. The brighter
            // of the two samples becomes the first level.
            double illuminance2 = CalculateIlluminance(yOffset, 3 * xOffset);

            if (illuminance.Equals(0) && illuminance2.Equals(0))
            {
                // If both samples are zero, scans onward from xOffset for up to half of XLength
                // steps and keeps the first nonzero value.
                for (int i = 0; i < _settings.XLength / 2; i++)
                {
                    illuminance = CalculateIlluminance(yOffset, xOffset + i);
                    if (!illuminance.Equals(0))
                    {
                        break;
                    }
                }
            }
            else if (illuminance < illuminance2)
            {
                illuminance = illuminance2;
                // The base index moves by 2 × xOffset, so the next two samples are taken relative
                // to the brighter sample's side.
                yOffset += 2 * xOffset;
            }

            _settings.IlluminanceThresholdValues.Add(illuminance);

            // Half of xOffset, rounded down. For example, xOffset 10 gives 5, so the second level
            // is sampled at base + 5.
            int yOffset2 = xOffset % 2 == 1 ? (xOffset - 1) / 2 : xOffset / 2;
            illuminance = CalculateIlluminance(yOffset, yOffset2);
            if (illuminance.Equals(0) || illuminance.Equals(_settings.IlluminanceThresholdValues[0]))
            {
                yOffset2 = yOffset2 + 1;
                // The fallback scans upward from one past that offset, up to XCount - 1, for a
                // value that is both nonzero and different from the first level.
                for (int i = yOffset2; i < _settings.XCount; i++)
                {
                    illuminance = CalculateIlluminance(yOffset, i);
                    if (!illuminance.Equals(0) && !illuminance.Equals(_settings.IlluminanceThresholdValues[0]))
                    {
                        break;
                    }
                }
            }

            _settings.IlluminanceThresholdValues.Add(illuminance);

            yOffset2 = xOffset % 2 == 1 ? (xOffset - 1) / 2 : xOffset / 2;
            // Third sample at base + xOffset + half of xOffset. For example, 861 + 15.
            illuminance = CalculateIlluminance(yOffset, xOffset + yOffset2);
            if (illuminance.Equals(0) || illuminance.Equals(_settings.IlluminanceThresholdValues[0]) ||
                illuminance.Equals(_settings.IlluminanceThresholdValues[1]))
            {
                yOffset2 = yOffset2 - 1;
                // The fallback scans downward to offset 1, looking for a value distinct from both
                // earlier levels.
                for (int i = yOffset2; i > 0; i--)
                {
                    illuminance = CalculateIlluminance(yOffset, i);
                    if (!illuminance.Equals(0) && !illuminance.Equals(_settings.IlluminanceThresholdValues[0]) &&
                        !illuminance.Equals(_settings.IlluminanceThresholdValues[1]))
                    {
                        break;
                    }
                }
            }
            _settings.IlluminanceThresholdValues.Add(illuminance);

            // Each style takes its level as the first argument, which DrawPlaneLegend shows as the
            // Angle value with "lx".
            _settings.PlaneConfiguration.Add(new PathSettings(_settings.IlluminanceThresholdValues[0],
                                                               defLineThickness,
                                                               DialColors.Black,
                                                               DialColors.Transparent,
                                                               new DashStyle(1, 1),
                                                               LineType.Solid));
            _settings.PlaneConfiguration.Add(new PathSettings(_settings.IlluminanceThresholdValues[1],
                                                               defLineThickness,
                                                               DialColors.Blue,
                                                               DialColors.Transparent,
                                                               new DashStyle(1, 1),
                                                               LineType.Solid));
            _settings.PlaneConfiguration.Add(new PathSettings(_settings.IlluminanceThresholdValues[2],
                                                               defLineThickness,
                                                               DialColors.Red,
                                                               DialColors.Transparent,
                                                               new DashStyle(1, 1),
                                                               LineType.Solid));
        }

        /// <summary>
        /// Uses the same formula as CreateIlluminanceGrid, but for the single grid point at pointer
        /// + delta, and rounded to 0.1. For example, 1000 cd after the factor, with the light 4 m
        /// straight along +Z from the point, gives 1000 × 1 / 16 = 62.5. It needs SetupLeoCoordSys
        /// to have run.
        /// </summary>
        private double CalculateIlluminance(int pointer, int delta)
        {
            Vector3D dirToConsider = _leoCoordSys.Origin - _grid.Points[pointer + delta];
            double dist = dirToConsider.GetLength();
            Vector3D normalizedDir = Vector3D.Normalize(dirToConsider);
            double cosAngle = normalizedDir * Vector3D.ZAxis / normalizedDir.GetLength();

            // Rounding makes the equality checks in CreateDefaultThresholdValues compare levels at
            // 0.1 resolution.
            return Math.Round(CalculateIntensityValue(normalizedDir, _lightDistribution) * _intensityFactor * cosAngle / (dist * dist), 1);
        }

        /// <summary>
        /// Writes defaults only into settings left at zero or None. The order matters: the lengths
        /// use the light centre height, and the counts use XLength.
        /// </summary>
        private void InitializeDefaultSettings(IIsoluxChartSettings s)
        {
            // The Data.LeoWidth and LeoLength values are scaled by 1/1000 before they are used for
            // the body shape and the light centre height.
            double leoWidthInM = Data.LeoWidth / 1000.0;
            double leoLengthInM = Data.LeoLength / 1000.0;

            if (s.BodyShape == BodyShape.None)
            {
                s.BodyShape = GetBodyShape(leoWidthInM);
            }

            if (s.LightCenterHeight.IsZero())
            {
                s.LightCenterHeight = GetLightCentreHeight(leoLengthInM, leoWidthInM);
            }

            if (s.LumPosition == LumPosition.None)
            {
                s.LumPosition = LumPosition.Center;
            }

            // If either length is zero, both are overwritten with the same value, so the area
            // becomes square.
            if (s.XLength.IsZero() || s.YLength.IsZero())
            {
                double x, y;
                GetXAndYLength(s.LightCenterHeight, out x, out y);
                s.XLength = x;
                s.YLength = y;
            }

            if (s.XCount == 0 || s.YCount == 0)
            {
                int x, y;
                GetXAndYCount(s.XLength, out x, out y);
                s.XCount = x;
                s.YCount = y;
            }

            // Body dimensions are the luminaire length and width divided by 10000. A Circular body
            // uses only XLengthBody.
            if (s.BodyShape == BodyShape.Circular && s.XLengthBody == 0.0)
            {
                s.XLengthBody = Data.LuminaireLength / 10000.0;
            }
            else if (s.BodyShape == BodyShape.Rectangular)
            {
                if (s.XLengthBody == 0.0)
                {
                    s.XLengthBody = Data.LuminaireLength / 10000.0;
                }

                if (s.YLengthBody == 0.0)
                {
                    s.YLengthBody = Data.LuminaireWidth / 10000.0;
                }
            }
        }

        private BodyShape GetBodyShape(double leoWidth)
        {
            // A positive width gives Rectangular. Zero or a negative width gives Circular.
            return leoWidth > 0 ? BodyShape.Rectangular : BodyShape.Circular;
        }

        /// <summary>
        /// Ten samples per metre plus one, with a minimum of 41, used for both axes. For example,
        /// 10 m gives 101, while 2 m gives 21, which is raised to 41.
        /// </summary>
        private void GetXAndYCount(double xLength, out int xCount, out int yCount)
        {
            xCount = Convert.ToInt32((xLength * 10) + 1);
            xCount = xCount > 40 ? xCount : 41;
            yCount = xCount;
        }

        /// <summary>
        /// Derives the area size from the beam angle in the C plane of maximum intensity. For
        /// example, 60° at 4 m gives tan(30°) × 4 ≈ 2.31, which rounds to 2. YLength is set equal
        /// to XLength.
        /// </summary>
        private void GetXAndYLength(double lightCenterHeight, out double xLength, out double yLength)
        {
            CgDirection cgMax = Data.Calculations.GetCgOfMaxIntensity();
            double beamAngle;
            Data.Calculations.TryGetBeamAngleForCPlane(cgMax.C, out beamAngle);

            // A beam angle of exactly 180° is replaced by 45°, since tan(90°) would make the
            // length blow up.
            if (beamAngle.Equals(180))
            {
                beamAngle = 45;
            }

            xLength = Math.Abs(Math.Tan(beamAngle.ToRadian() / 2)) * lightCenterHeight;

            // The length is never less than the larger of the luminaire's length and width divided
            // by 100.
            if (xLength < Data.LuminaireLength / 100.0 || xLength < Data.LuminaireWidth / 100.0)
            {
                xLength = Data.LuminaireLength > Data.LuminaireWidth ? Data.LuminaireLength / 100.0 : Data.LuminaireWidth / 100.0;
            }

            // Lengths of 1 or more are rounded to whole metres. Smaller lengths are kept as they
            // are.
            xLength = xLength >= 1 ? Math.Round(xLength, 0) : xLength;
            yLength = xLength;
        }

        /// <summary>
        /// With a positive width, returns the diagonal × 10 rounded to 0.1; otherwise
        /// Data.LeoLength / 1000 × 10 rounded to 0.01. For example, 0.3 by 0.4 gives 0.5 × 10 =
        /// 5.0. A zero result falls back to 4.
        /// </summary>
        private double GetLightCentreHeight(double leoLength, double leoWidth)
        {
            double calculatedLcHeight = leoWidth > 0 ? Math.Round(Math.Sqrt((leoWidth * leoWidth) + (leoLength * leoLength)) * 10, 1) : Math.Round(Data.LeoLength / 1000.0 * 10, 2);
            return calculatedLcHeight.IsZero() ? 4 : calculatedLcHeight;
        }
    }
}
