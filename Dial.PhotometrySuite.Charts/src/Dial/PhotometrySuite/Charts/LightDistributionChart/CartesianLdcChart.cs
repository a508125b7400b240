/*
 * Renders a light distribution chart on Cartesian axes: intensity rises from a bottom baseline,
 * and the horizontal axis runs from the maximum angle on the left, through zero at the centre, to
 * the maximum angle on the right. GetCoordinateSystem fixes the plot area and the displayed angle
 * range in _maxAngle. It also replaces MaxIntensity with the scaled axis top, which the grid, the
 * intensity labels and the plane curves all divide by. Each plane becomes one filled polygon, with
 * plane C on the right half and plane C+180 on the left half. A zero or NaN integrated luminaire
 * flux either makes the chart unavailable or throws, depending on the entry point.
 */
using Dial.PhotometrySuite.Charts.Public;

using Dial.PhotometrySuite.Core.DataInterface;
using Dial.PhotometrySuite.Core.Public;
using Dial.PhotometrySuite.Gfx.Factory;
using Dial.PhotometrySuite.Gfx.Interface;
using Dial.PhotometrySuite.Core.MathFunctions;
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using Dial.PhotometrySuite.Charts.DataInterface;
using Dial.PhotometrySuite.Analytics.DataInterface;
using SkiaSharp;
using Point2D = Dial.PhotometrySuite.Gfx.Interface.Point2D;
using Dial.PhotometrySuite.ErrorHandling.Public;

namespace Dial.PhotometrySuite.Charts.LightDistributionChart
{
    internal class CartesianLdcChart : LdcChart, ICartesianLdcChart
    {
        private readonly ICartesianLdcSettings _settings;
        /// <summary>
        /// Largest angle shown on each side of the centre. It starts at 180 degrees and is changed
        /// in GetCoordinateSystem, which must run before DrawAngles and GetPointsForPlane read it.
        /// </summary>
        private double _maxAngle;
        /// <summary>
        /// Number of equal vertical bands across the width: four on each side of the centre,
        /// matching the nine angle labels drawn in DrawAngles.
        /// </summary>
        private const int SegmentCount = 8;

        public CartesianLdcChart(IPhotometryData data, ICartesianLdcSettings settings) : base(data, settings)
        {
            _settings = settings;
            _maxAngle = Std.C180Degree;
        }

        public override bool IsAvailable()
        {
            var integratedLuminaireFlux = Data.Calculations.IntegratedFluxes.Sum;
            // double.Equals treats NaN as equal to NaN, so this test catches a NaN sum as well as
            // a zero sum.
            bool validFlux = !integratedLuminaireFlux.Equals(0) && !integratedLuminaireFlux.Equals(Double.NaN);
            if (!validFlux)
            {
                Data.MsgHandler.SendMessage(this, new MessageEventArgs(MessageType.Error, ExceptionAndMessageStrings.LuminaireFluxIsZeroString));
            }
            // An invalid flux still gives true when empty charts are allowed; the error message
            // above is sent either way.
            return validFlux || _settings.DoCreateEmptyChartWhenLuminaireFluxIsZero;
        }

        public override void ValidateAndThrow()
        {
            var integratedLuminaireFlux = Data.Calculations.IntegratedFluxes.Sum;
            // Any non-zero, non-NaN flux returns here; zero or NaN falls through to the throw,
            // with the flux error wrapped as the inner exception.
            if (!(integratedLuminaireFlux.Equals(0) || integratedLuminaireFlux.Equals(Double.NaN)))
                return;
            var innerException = new LuminaireFluxIsZeroException("idOmega", ExceptionAndMessageStrings.LuminaireFluxIsZeroString);
            throw new CartesianLdcChartRenderingException(String.Empty, ExceptionAndMessageStrings.CartesianLdcChartRenderIssueString, innerException);
        }

        protected override void DrawCurves()
        {
            foreach (var plane in PlanesToDraw)
            {
                var pathStyle = Gfx.StrokeAndFillStyle(plane.Width, plane.PathColor, plane.FillColor);
                if (plane.LineType == DataInterface.LineType.Dash)
                {
                    pathStyle.DashArray = Gfx.DashArray(plane.DashStyle.Solid, plane.DashStyle.Gap);
                }
                var points = GetPointsForPlane(plane.Angle);

                Canvas.Childrens.Add(Gfx.Polygon(points, pathStyle));
            }
        }

        protected override int GetLegendHeight()
        {
            if (!_settings.ShowLegend)
                return 0;

            // Stacks one band for each enabled legend part, each followed by FrameDistance. For
            // example, with angles and a planes legend for two planes: HalfLineSpacing + small
            // font + FD, then 2 × normal font + FD, then a closing FD.
            int height = 0;

            if (_settings.ShowAngles)
            {
                height = HalfLineSpacing + Canvas.PtToPx(_settings.FontSizeSmallInPt) + FrameDistance;
            }
            else
            {
                height += FrameDistance;
            }

            if (_settings.ShowEfficiency || _settings.ShowValueUnit)
            {
                height += Canvas.PtToPx(_settings.FontSizeHugeInPt) + FrameDistance;
            }

            if (_settings.ShowPlanesLegend)
            { 
                height += PlanesToDraw.Count * Canvas.PtToPx(_settings.FontSizeNormalInPt) + FrameDistance;
            }

            height += FrameDistance;
            return height;
        }

        protected override void DrawCoordinateSystem()
        {
            var coordSysPath = Gfx.StrokeStyle(_settings.CoordSysWidth, _settings.CoordSysColor);
            coordSysPath.DashArray = Gfx.DashArray();
            // StepCount comes from ScaleSystem in GetCoordinateSystem, so that method must run
            // first. Lines are drawn only at interior steps 1 to StepCount-1, so none falls on the
            // top or bottom edge.
            StepSize = AoI.Extension.Height / StepCount;

            for (int i = 1; i < StepCount; i++)
            {
                int value = Convert.ToInt32(i * StepSize);
                Canvas.Childrens.Add(Gfx.Line(Convert.ToDouble(0), value, AoI.Extension.Width, value, coordSysPath));
            }            

            // This is integer division. For example, an 800 px width gives 100 px bands and
            // vertical lines at 100 through 700, with the one at 400 on the centre.
            int stepSizeX = AoI.Extension.Width / SegmentCount;

            for (int i = 1; i < SegmentCount; i++)
            {
                int value = Convert.ToInt32(i * stepSizeX);
                Canvas.Childrens.Add(Gfx.Line(value, Convert.ToDouble(0), value, AoI.Extension.Height, coordSysPath));
            }
        }

        protected override void GetCoordinateSystem(int legendHeight)
        {
            AoI = new AoI(new Size2D(CanvasWidth, CanvasHeight - legendHeight), _settings.FrameWidth,_settings.DrawFrame);
            // With the full range, _maxAngle keeps its current value (180 unless set earlier),
            // except that a LambertRadial distribution is cut to 90 degrees. Any other step-size
            // setting uses the configured MaximumAngle.
            if (_settings.CartesianStepSize == CartesianStepSize.Full_180_Degree)
            {
                if (Data.Calculations.IntegratedFluxes.LdcType == LdcType.LambertRadial)
                {
                    _maxAngle = 90;
                }
            }
            else
            {
                _maxAngle = _settings.MaximumAngle;
            }
            // Scaling works in displayed units (intensity × IntensityFactor). ScaleSystem returns
            // the step count and writes the axis top back through the ref argument.
            double maxDisplayedIntensity = MaxIntensity * IntensityFactor;

            // A non-zero OtherIMaxForScale, taken as its absolute value, sets the scale instead of
            // the data maximum.
            if (!_settings.OtherIMaxForScale.IsZero())
            {
                StepCount = ScaleSystem(Math.Abs(_settings.OtherIMaxForScale), ref maxDisplayedIntensity);
            }
            else
            {
                StepCount = ScaleSystem(maxDisplayedIntensity, ref maxDisplayedIntensity);
            } 
            // From here on MaxIntensity is the axis top in displayed units.
            MaxIntensity = maxDisplayedIntensity;
        }

        protected override void DrawAngles(Point2D p, LdcType ldcType)
        {
            var textStyle = new TextStyle
            {
                FontName = _settings.FontName,
                FontSize = _settings.FontSizeSmallInPt,
                Background = StdTransparent,
                FontColor = StdFontColor,
                FontWeight = FontWeight.Normal,
                BoxOrigin = BoxOrigin.TopLeft,
                TextAlignment = TextAlignment.Left,
            };
            var centerTextStyle = new TextStyle(textStyle) { BoxOrigin = BoxOrigin.TopCenter, TextAlignment = TextAlignment.Center }; 
            var rightTextStyle = new TextStyle(textStyle) { BoxOrigin = BoxOrigin.TopRight, TextAlignment = TextAlignment.Right };
            // The labels sit in one row just below the plot area, one at each vertical band edge.
            p.X = 0;
            p.Y = AoI.Extension.Height + FrameDistance;

            // There are four angle steps per side. For _maxAngle 180 the step is 45, and the nine
            // labels read 180, 135, 90, 45, 0, 45, 90, 135, 180.
            double stepSize = _maxAngle / 4;
            int stepSizeX = AoI.Extension.Width / SegmentCount;
            for (int i = 0; i <= 8; i++)
            {
                p.X = i * stepSizeX;

                double angleValue = i < 4 ? _maxAngle - stepSize * i : (i - 4) * stepSize;
                // The outer labels are aligned left and right to the plot edges so they stay
                // inside the width; the inner ones are centred on their gridline.
                if (i == 0)
                {
                    Canvas.Childrens.Add(Gfx.Text(string.Format(CultureInfo.InvariantCulture, "{0:F1}°", angleValue), 0, p.Y, stepSizeX, textStyle));
                }
                else if (i == 8)
                {
                    Canvas.Childrens.Add(Gfx.Text(string.Format(CultureInfo.InvariantCulture, "{0:F1}°", angleValue), AoI.Extension.Width, p.Y, stepSizeX,
                        rightTextStyle));
                }
                else
                {
                    Canvas.Childrens.Add(Gfx.Text(string.Format(CultureInfo.InvariantCulture, "{0:F1}°", angleValue), p.X, p.Y, stepSizeX, centerTextStyle));
                }
            }
        }

        protected override int GetYSpaceForLegend() => _settings.ShowAngles ? Canvas.PtToPx(_settings.FontSizeSmallInPt) + HalfLineSpacing : 0;

       
        protected override void DrawIntensities(LdcType ldcType)
        {
            // Measuring the top value gives the width of the widest label, which is then used as
            // the box width for every label.
            var maxTextDimension = MeasureText($"{MaxIntensity:F0}", _settings.FontName, _settings.FontSizeNormalInPt);
            var stdTextStyle = new TextStyle
            {
                FontName = _settings.FontName,
                FontSize = _settings.FontSizeNormalInPt,
                Background = DialColors.Transparent,
                FontColor = _settings.FontColor,
                FontWeight = FontWeight.Normal,
                BoxOrigin = BoxOrigin.TopLeft,
                TextAlignment = TextAlignment.Left
            };

            if (_settings.ShowIntensitiesInBold)
            {
                stdTextStyle.FontWeight = FontWeight.Bold;

            }

            double intensityStep = MaxIntensity / StepCount;
            
            double nrStepCount = StepCount;
            // With a user-defined header, the topmost intensity label is left out.
            if (!string.IsNullOrEmpty(_settings.UserDefinedHeader))
            {
                --nrStepCount;
            }
            for (int i = 1; i <= nrStepCount; i++)
            {
                // Labels run upward from the bottom. For example, MaxIntensity 500 with StepCount
                // 5 gives 100 at the first gridline and 500 at the top.
                double y = AoI.Extension.Height - (StepSize * i);
                int x = FrameDistance;
                
                // Only the top label, at the upper edge of the area, is moved down by one text
                // height; the others start at their gridline.
                if (i == Convert.ToInt32(StepCount))
                {
                    y += maxTextDimension.Height;
                }
                Canvas.Childrens.Add(Gfx.Text($"{intensityStep * i:F0}", x, y, maxTextDimension.Width, stdTextStyle));
            }
        }

        private Point2D[] GetPointsForPlane(double cInDegree)
        {
            // This is the number of samples per side. For example, if _maxAngle / SampleStep is 90
            // and Centre.X is 400, samples are about 4.44 px apart, and the last one lands about
            // 396 px from the centre.
            double angle = _maxAngle / Std.SampleStep;
            double angleStepSize = AoI.Centre.X / angle;
            // Plane C feeds the right half and the opposite plane C+180 feeds the left half, both
            // normalised into the C range.
            double cPositive = Std.CheckAngleRangeForC(cInDegree);
            double cNegative = Std.CheckAngleRangeForC(cInDegree + Std.C180Degree);
            // These two bottom corners close the polygon down to the baseline once the points are
            // sorted by X.
            var points = new List<Point2D> { new Point2D(0, AoI.Extension.Height), new Point2D(AoI.Extension.Width, AoI.Extension.Height) };

            for(int i = 0; i < angle; i++)
            { 
                // The loop index is passed as the third argument. Each intensity is scaled to
                // displayed units, then to a height relative to MaxIntensity, so the axis top maps
                // to the top of the area.
                double valuePositive = Data.Calculations.GetIntensity(InterpolationType.Lagrange3, cPositive, i) * IntensityFactor;
                double valueNegative = Data.Calculations.GetIntensity(InterpolationType.Lagrange3, cNegative, i) * IntensityFactor;

                double lineHeightPositive = (valuePositive / MaxIntensity) * AoI.Extension.Height;
                double lineHeightNegative = (valueNegative / MaxIntensity) * AoI.Extension.Height;
                points.Add(new Point2D(Convert.ToInt32(AoI.Centre.X + (i * angleStepSize)), Convert.ToInt32(AoI.Extension.Height - lineHeightPositive)));
                points.Add(new Point2D(Convert.ToInt32(AoI.Centre.X - (i * angleStepSize)), Convert.ToInt32(AoI.Extension.Height - lineHeightNegative)));
            }
            // The centre point uses the un-normalised cInDegree at index 0.
            double lineHeightCentral = Data.Calculations.GetIntensity(InterpolationType.Lagrange3, cInDegree, 0) * IntensityFactor / MaxIntensity * AoI.Extension.Height;
            points.Add(new Point2D(AoI.Centre.X, Convert.ToInt32(AoI.Extension.Height - lineHeightCentral)));
            // Sorting by X turns the interleaved right and left points into one left-to-right
            // outline. OrderBy is stable, so points that share the centre X keep their insertion
            // order.
            points = points.OrderBy(p => p.X).ToList();
            return points.ToArray();
        }
    }
}
