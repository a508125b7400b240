/*
 * Draws a cone diagram for a luminaire's light distribution: one cone per configured C-plane,
 * opening by half its beam angle from an apex, with height steps, cone diameters and illuminance
 * values at each step. The constructor fixes styles, the intensity scale and the direct or
 * indirect orientation. IsAvailable and ValidateAndThrow run the same three checks (flux, symmetry
 * and plane setup, beam angles below 180°). Create then sets up the canvas, filters the planes
 * through ConfigurePlanes, sizes the plot area and the legend, and draws the layers in the order
 * given by the settings. ConfigurePlanes keeps _beamAngles and the settings' PlaneConfiguration
 * aligned by index, which every drawing method relies on.
 */
using System.Globalization;
using SkiaSharp;

using Dial.PhotometrySuite.Charts.DataImpl;
using Dial.PhotometrySuite.Charts.Public;
using Dial.PhotometrySuite.Core.DataInterface;
using Dial.PhotometrySuite.Core.MathFunctions;
using static Dial.PhotometrySuite.Core.Module;
using Dial.PhotometrySuite.Core.Public;
using Dial.PhotometrySuite.Gfx.Factory;
using Dial.PhotometrySuite.Gfx.Interface;
using Dial.PhotometrySuite.Gfx.Interface.Base;
using DCI = Dial.PhotometrySuite.Charts.DataInterface;

namespace Dial.PhotometrySuite.Charts
{
    /// <summary>
    /// Implements IConeChart on top of PhotometryChart, which provides the canvas, the AoI plot
    /// area, Gfx and the spacing constants used throughout.
    /// </summary>
    internal class ConeChart : PhotometryChart, IConeChart
    {
        private readonly TextStyle _centerStyle;
        /// <summary>
        /// True when the distribution is indirect. The cones then open upward from an apex at the
        /// bottom, and step rows are counted from the bottom up.
        /// </summary>
        private readonly bool _isIndirect;
        private readonly TextStyle _leftStyle;
        private readonly TextStyle _legendCenterStyle;
        private readonly TextStyle _legendLeftStyle;
        private readonly TextStyle _legendRightStyle;
        private readonly TextStyle _rightStyle;

        /// <summary>
        /// Not only read: Create and the checks write into it, since the constructor may change
        /// Height and ConfigurePlanes removes PlaneConfiguration entries.
        /// </summary>
        internal readonly DCI.IConeChartSettings _settings;

        /// <summary>
        /// Pixel height of one height step, set by GetCoordinateSystem from the plot height divided
        /// by StepCount.
        /// </summary>
        private int _coneStepInPx;
        /// <summary>
        /// Beam angle per remaining C-plane, filled by ConfigurePlanes. Index i belongs to
        /// PlaneConfiguration[i].
        /// </summary>
        private List<double> _beamAngles = new List<double>();
        /// <summary>
        /// Width of the right-hand illuminance column in pixels. It stays 0 when illuminances are
        /// centered or the legend is hidden, so the cone area then spans the full width.
        /// </summary>
        private int _legendWidth;
        /// <summary>
        /// Pixel height of one normal text line, set in Create before any layer is drawn.
        /// </summary>
        private int _textHeightInPx;

        /// <summary>
        /// Scale applied to every intensity read from the calculations before illuminance is
        /// computed.
        /// </summary>
        internal double IntensityFactor { get; } = 1.0;

        public ConeChart(IPhotometryData data, DCI.IConeChartSettings settings) : base(data, settings)
        {
            _settings = settings;

            // With absolute photometry and a non-zero OtherFlux, intensities are rescaled to that
            // flux. For example, OtherFlux 2000 against an integrated sum of 1000 gives a factor
            // of 2.
            if (!_settings.OtherFlux.Equals(0) && data.IsAbsolutePhotometry)
            {
                IntensityFactor = settings.OtherFlux / data.Calculations.IntegratedFluxes.Sum;
            }
            else
            {
                IntensityFactor = data.Calculations.GetIntensityFactor();
            }

            // In imperial units the height is converted to feet and raised to the next multiple of
            // StepCount, so every step gets an even value. For example, 10.5 ft with 4 steps gives
            // 10.5 + 4 − 2.5 = 12. An exact multiple such as 12 still becomes 16.
            if (_settings.UnitSystem == SystemOfUnits.Imperial)
            {
                var step = MathToolBox.MeterToFeet(_settings.Height);
                _settings.Height = step + _settings.StepCount - (step % _settings.StepCount);
            }

            // Base style that all others copy. The three plain styles differ only in alignment,
            // used for left labels, centered diameters and right-aligned values.
            _leftStyle = new TextStyle
            {
                FontSize = _settings.FontSizeNormalInPt,
                FontName = _settings.FontName,
                Background = StdTransparent,
                FontColor = _settings.FontColor,
                FontWeight = FontWeight.Normal,
                TextAlignment = TextAlignment.Left,
                BoxOrigin = BoxOrigin.LeftTop,
            };

            _rightStyle = new TextStyle(_leftStyle)
            {
                BoxOrigin = BoxOrigin.RightTop,
                TextAlignment = TextAlignment.Right,
            };

            _centerStyle = new TextStyle(_leftStyle)
            {
                BoxOrigin = BoxOrigin.CenterTop,
                TextAlignment = TextAlignment.Center,
            };

            // Legend variants swap in the standard font color, while the chart styles keep the
            // user's FontColor.
            _legendLeftStyle = new TextStyle(_leftStyle)
            {
                FontColor = StdFontColor,
                Background = StdTransparent,
            };

            _legendRightStyle = new TextStyle(_legendLeftStyle)
            {
                BoxOrigin = BoxOrigin.RightTop,
                TextAlignment = TextAlignment.Right,
            };

            _legendCenterStyle = new TextStyle(_legendLeftStyle)
            {
                BoxOrigin = BoxOrigin.CenterTop,
                TextAlignment = TextAlignment.Center,
            };

            _isIndirect = Data.Calculations.IntegratedFluxes.LdcType == LdcType.Indirect;
        }

        /// <summary>
        /// Evaluates all three conditions before reporting, so every failing condition sends its
        /// own information message. The chart is available only when none fails.
        /// </summary>
        public override bool IsAvailable()
        {
            var flux = Data.Calculations.IntegratedFluxes.Sum;
            // NaN is tested with Equals because == never matches NaN, while double.Equals treats
            // NaN as equal to itself.
            var fluxIsZero = flux.Equals(0) || flux.Equals(double.NaN);

            // ConfigurePlanes runs only when the data has symmetry, and it changes _beamAngles and
            // the plane list as a side effect.
            var noSymmetryOrInvalidCPlanceConfiguration =
                Data.Symmetry == LdtSymmetry.NoSymmetry || !ConfigurePlanes();

            var beamAnglesAreEqualOrGreater180 = AreBeamAngles180OrGreater(Data.Calculations);

            if (fluxIsZero)
            {
                Data.MsgHandler.SendMessage(this,
                    new ErrorHandling.Public.MessageEventArgs(
                        ErrorHandling.Public.MessageType.Information,
                        ExceptionAndMessageStrings.LuminaireFluxIsZeroString)
                );
            }

            if (noSymmetryOrInvalidCPlanceConfiguration)
            {
                Data.MsgHandler.SendMessage(this,
                    new ErrorHandling.Public.MessageEventArgs(
                        ErrorHandling.Public.MessageType.Information,
                        ExceptionAndMessageStrings.SymmetryIsMissingString));
            }

            if (beamAnglesAreEqualOrGreater180)
            {
                Data.MsgHandler.SendMessage(this,
                    new ErrorHandling.Public.MessageEventArgs(
                        ErrorHandling.Public.MessageType.Information,
                        ExceptionAndMessageStrings.AtLeastOneBeamAngle180OrAbove));
            }

            return !fluxIsZero && !noSymmetryOrInvalidCPlanceConfiguration && !beamAnglesAreEqualOrGreater180;
        }

        /// <summary>
        /// Same three checks as IsAvailable, but it stops at the first failure. The specific
        /// exception is wrapped as the inner exception of a ConeChartRenderingException.
        /// </summary>
        public override void ValidateAndThrow()
        {
            var flux = Data.Calculations.IntegratedFluxes.Sum;
            if (flux.Equals(0) || flux.Equals(double.NaN))
            {
                var e = new LuminaireFluxIsZeroException(
                    "idOmega", ExceptionAndMessageStrings.LuminaireFluxIsZeroString
                );
                throw new ConeChartRenderingException(string.Empty, ExceptionAndMessageStrings.ConeChartRenderIssueString, e);
            }

            if (Data.Symmetry == LdtSymmetry.NoSymmetry || !ConfigurePlanes())
            {
                var e = new SymmetryIsMissingException(
                    nameof(Data.Symmetry),
                    ExceptionAndMessageStrings.SymmetryIsMissingString
                );

                throw new ConeChartRenderingException(
                    string.Empty,
                    ExceptionAndMessageStrings.ConeChartRenderIssueString,
                    e
                );
            }

            if (AreBeamAngles180OrGreater(Data.Calculations))
            {
                var e = new AtLeastOneBeamAngle180OrAboveException(
                    nameof(AreBeamAngles180OrGreater),
                    ExceptionAndMessageStrings.AtLeastOneBeamAngle180OrAbove
                );

                throw new ConeChartRenderingException(
                    string.Empty,
                    ExceptionAndMessageStrings.ConeChartRenderIssueString,
                    e
                );
            }
        }

        /// <summary>
        /// The order matters. Planes must be configured before the legend height is measured (it
        /// counts planes), the coordinate system must exist before drawing (it sets AoI,
        /// _legendWidth and _coneStepInPx), and the text height must be known before the layers use
        /// it. The result of ConfigurePlanes is not checked here.
        /// </summary>
        public override IBitmapWrapper Create(GfxFormat gfxFormat)
        {
            // base call to setup canvas
            base.Create(gfxFormat);

            InitializeCanvas();
            ConfigurePlanes();
            GetCoordinateSystem(GetLegendHeight());
            _textHeightInPx = Canvas.PtToPx(Settings.FontSizeNormalInPt);

            RenderLayerOrder();

            return new BitmapWrapper(Canvas.Transform());
        }

        /// <summary>
        /// Covers the whole strip below the plot area with white before drawing on it. Illuminance
        /// values are drawn from here too, so they appear only when ShowLegend is set.
        /// </summary>
        protected override void DrawLegend()
        {
            if (!Settings.ShowLegend)
            {
                return;
            }

            var backgroundStrokeAndFill = Gfx.StrokeAndFillStyle(0.0, DialColors.Transparent, DialColors.White);
            Canvas.Childrens.Add(Gfx.Rectangle(0,
                AoI.Extension.Height,
                AoI.Extension.Width,
                CanvasHeight - AoI.Extension.Height,
                backgroundStrokeAndFill));

            var p = new Point2D(FrameDistance, AoI.Extension.Height + FrameDistance);

            var position = GetPositionForColumnDescription(p);

            DrawColumnDescription(position);

            // With descriptions on top, the first legend row moves up by one text line plus
            // FrameDistance, because the description no longer takes a row in the strip.
            if (_settings.ShowPlaneLegend)
            {
                if (_settings.ColumnDescriptionAlignment == DCI.ConeColumnDescriptionAlignment.OnTop)
                {
                    p.Y -= Canvas.PtToPx(_settings.FontSizeNormalInPt) + FrameDistance;
                }

                DrawPlaneLegend(p);
            }

            DrawIlluminances();

            if (_settings.UseArticleNumberInHeader || !string.IsNullOrEmpty(_settings.UserDefinedHeader))
            {
                DrawHeaderContent(new Point2D(FrameDistance, FrameDistance));
            }
        }

        /// <summary>
        /// Height of the strip below the plot area, and it must match the rows DrawLegend draws.
        /// For example, with FrameDistance 5, a 12 px font, HalfLineSpacing 3 and two planes:
        /// 5+12+3 = 20, plus 2·5 and 2·12 gives 54, minus 12 for OnTop gives 42, plus 5 gives 47.
        /// </summary>
        protected override int GetLegendHeight()
        {
            if (!_settings.ShowLegend)
            {
                return 0;
            }

            var fontSizeInPx = Canvas.PtToPx(_settings.FontSizeNormalInPt);
            var legendHeight = FrameDistance + fontSizeInPx + HalfLineSpacing;

            if (!_settings.ShowPlaneLegend)
            {
                return legendHeight + FrameDistance;
            }

            legendHeight += _settings.PlaneConfiguration.Count * FrameDistance;
            legendHeight += _settings.PlaneConfiguration.Count * fontSizeInPx;

            if (_settings.ColumnDescriptionAlignment == DCI.ConeColumnDescriptionAlignment.OnTop)
            {
                legendHeight -= fontSizeInPx;
            }

            return legendHeight + FrameDistance;
        }

        /// <summary>
        /// Draws a horizontal line between each pair of adjacent height steps (StepCount−1 lines)
        /// across the full width, and one vertical line that separates the cone area from the
        /// illuminance column.
        /// </summary>
        protected override void DrawCoordinateSystem()
        {
            var strokeStyle = Gfx.StrokeStyle(_settings.CoordSysWidth, _settings.CoordSysColor);
            var coordinateSystemWidth = AoI.Extension.Width;
            var coordinateSystemHeight = AoI.Extension.Height;

            for (var i = 1; i < _settings.StepCount; i++)
            {
                var y = i * _coneStepInPx;
                Canvas.Childrens.Add(
                    Gfx.Line(0, y, coordinateSystemWidth, y, strokeStyle));
            }

            // Vertical Right
            Canvas.Childrens.Add(Gfx.Line(
                coordinateSystemWidth - _legendWidth,
                0,
                coordinateSystemWidth - _legendWidth,
                coordinateSystemHeight,
                strokeStyle));
        }

        /// <summary>
        /// The plot area is the canvas minus the legend strip. The illuminance column takes 28% of
        /// its width, so 500 px gives 140 px. The step height uses integer division, so 400 px over
        /// 3 steps gives 133 px per step.
        /// </summary>
        protected override void GetCoordinateSystem(int legendHeight)
        {
            AoI = new AoI(
                new Size2D(CanvasWidth, CanvasHeight - legendHeight),
                _settings.FrameWidth, _settings.DrawFrame);

            if (_settings.IlluminanceAlignment != DCI.ConeIlluminanceAlignment.Centered && _settings.ShowLegend)
            {
                _legendWidth = (int) (AoI.Extension.Width / 100.0 * 28.0);
            }

            _coneStepInPx = AoI.Extension.Height / _settings.StepCount;
        }

        /// <summary>
        /// Each entry draws one layer and later entries paint over earlier ones. Only the count of
        /// 5 is checked, so a repeated layer type is drawn twice and an omitted one is not drawn.
        /// </summary>
        private void RenderLayerOrder()
        {
            if (_settings.Layerorder == null || _settings.Layerorder.Count != 5)
            {
                throw new ArgumentException("Layerorder must contain 5 layer!");
            }

            foreach (var layer in _settings.Layerorder)
            {
                switch (layer)
                {
                    case DCI.LayerType.CoordinateSystem:
                        DrawCoordinateSystem();
                        break;
                    case DCI.LayerType.Coordinates:
                        DrawOffsetsAndDiameter();
                        break;
                    case DCI.LayerType.CurvesAndIlluminances:
                        DrawCurves();
                        break;
                    case DCI.LayerType.Legend:
                        DrawLegend();
                        break;
                    case DCI.LayerType.Frame:
                        DrawFrame();
                        break;
                }
            }
        }

        /// <summary>
        /// The apex sits at the horizontal middle of the cone area. bottomSide is the angle from
        /// the vertical axis to a bottom corner, so a 180 px half-width over 360 px height gives
        /// atan(0.5) ≈ 26.6°. Wider half-beams reach the side walls and need the six-point shape,
        /// narrower ones reach the base.
        /// </summary>
        private void DrawCurves()
        {
            var apexY = GetApexY();

            var coneBottomX = (int) ((AoI.Extension.Width - _legendWidth) / 2.0);
            var bottomSide = Math.Atan(Convert.ToDouble(coneBottomX) / AoI.Extension.Height);
            // The base edge is the top of the plot area for indirect light and the bottom for
            // direct light.
            var y = _isIndirect ? 0 : AoI.Extension.Height;

            var apex = new Point2D(coneBottomX, apexY);

            for (var i = 0; i < _beamAngles.Count; i++)
            {
                // Relies on ConfigurePlanes having removed the plane entries whose angles were
                // dropped, so index i selects the matching style.
                var curveSettings = _settings.PlaneConfiguration[i];

                var strokeAndFill = Gfx.StrokeAndFillStyle(curveSettings.Width,
                    curveSettings.PathColor, curveSettings.FillColor);

                if (curveSettings.LineType == DCI.LineType.Dashed)
                {
                    strokeAndFill.DashArray = Gfx.DashArray(curveSettings.DashStyle.Solid, curveSettings.DashStyle.Gap);
                }

                var beamAngleInRadian = GetGAngleForHalfBeam(_beamAngles[i]);
                beamAngleInRadian = beamAngleInRadian.ToRadian();

                if (beamAngleInRadian >= bottomSide)
                {
                    DrawConeWith6Points(strokeAndFill, apex, y, beamAngleInRadian);
                }
                else
                {
                    DrawConeWith4Points(strokeAndFill, apex, y, beamAngleInRadian);
                }
            }
        }

        /// <summary>
        /// Direct cones start at the top, offset by the frame width, and indirect cones start at
        /// the plot bottom. With descriptions on top, the apex moves up by half a step, for example
        /// 60 px when a step is 120 px. For direct cones the padding replaces the frame offset.
        /// </summary>
        private int GetApexY()
        {
            var apexY = _isIndirect ? AoI.Extension.Height : (int) _settings.FrameWidth;

            var padding = (int) (_coneStepInPx * 0.5);
            if (_settings.ColumnDescriptionAlignment != DCI.ConeColumnDescriptionAlignment.OnTop)
            {
                return apexY;
            }

            // vertically lift the position of the apex by half a cone step if the description should be on the top
            if (_isIndirect)
            {
                apexY -= padding;
            }
            else
            {
                apexY = padding;
            }

            return apexY;
        }

        /// <summary>
        /// Half of the full beam angle, so a 40° beam gives 20° for direct light and 160° for
        /// indirect light.
        /// </summary>
        private double GetGAngleForHalfBeam(double beamAngle)
        {
            var angle = beamAngle / 2.0;

            if (!_isIndirect)
            {
                return angle;
            }

            // For indirect light the half beam is expressed from the 180° axis, so the returned
            // gamma lies on the upper hemisphere side.
            return Std.G180Degree - angle;
        }

        /// <summary>
        /// The base half-width is the full plot height times tan(half-beam), so 360 px at 20° gives
        /// about 131 px. Abs keeps it positive for the obtuse indirect angles. The cone edges are
        /// drawn again as lines over the filled triangle.
        /// </summary>
        private void DrawConeWith4Points(IStrokeAndFillStyle strokeAndFill, Point2D apex, int coneBottomY,
            double beamAngleInRad)
        {
            var coneBottomLeftX = (int) Math.Abs(AoI.Extension.Height * Math.Tan(beamAngleInRad));

            var plotPoints = new[]
            {
                apex,
                new Point2D(apex.X - coneBottomLeftX, coneBottomY),
                new Point2D(apex.X + coneBottomLeftX, coneBottomY),
                apex
            };

            Canvas.Childrens.Add(Gfx.Polygon(plotPoints, strokeAndFill));
            Canvas.Childrens.Add(Gfx.Line(apex, new Point2D(apex.X - coneBottomLeftX, coneBottomY), strokeAndFill));
            Canvas.Childrens.Add(Gfx.Line(apex, new Point2D(apex.X + coneBottomLeftX, coneBottomY), strokeAndFill));
        }

        /// <summary>
        /// Here the edges hit the side walls. coneBottomLeftX holds a y coordinate, the apex
        /// half-width over tan(angle), so 180 px at 45° gives y = 180. For indirect cones it is
        /// measured up from the bottom. The polygon runs from the apex down the left wall, along
        /// the base, up the right wall and back to the apex.
        /// </summary>
        private void DrawConeWith6Points(IStrokeAndFillStyle strokeAndFill, Point2D apex, int coneBottomY,
            double beamAngleInRad)
        {
            var coneBottomLeftX = Math.Abs(apex.X / Math.Tan(beamAngleInRad));

            if (_isIndirect)
            {
                coneBottomLeftX = AoI.Extension.Height - coneBottomLeftX;
            }

            var plotPoints = new[]
            {
                apex,
                new Point2D(0, (int) coneBottomLeftX),
                new Point2D(0, coneBottomY),
                new Point2D(AoI.Extension.Width - _legendWidth, coneBottomY),
                new Point2D(AoI.Extension.Width - _legendWidth, (int) coneBottomLeftX), apex
            };

            Canvas.Childrens.Add(Gfx.Polygon(plotPoints, strokeAndFill));
            Canvas.Childrens.Add(Gfx.Line(apex, new Point2D(0, (int) coneBottomLeftX), strokeAndFill));
            Canvas.Childrens.Add(Gfx.Line(apex, new Point2D(AoI.Extension.Width - _legendWidth,
                (int) coneBottomLeftX), strokeAndFill));
        }

        /// <summary>
        /// The last slot holds the intensity straight along the axis (γ 0° for direct, 180° for
        /// indirect, C0). The other slots hold each cone's edge intensity, scaled by
        /// IntensityFactor.
        /// </summary>
        private void DrawIlluminances()
        {
            var cPlanes = _settings.PlaneConfiguration;
            var intensities = new double[_beamAngles.Count + 1];
            var gFactor = _isIndirect ? 180.0 : 0.0;

            intensities[_beamAngles.Count] =
                Data.Calculations.GetIntensity(InterpolationType.CubicSpline, 0, gFactor) * IntensityFactor;

            for (var i = 0; i < _beamAngles.Count; i++)
            {
                var gAngle = GetGAngleForHalfBeam(_beamAngles[i]);

                intensities[i] = Data.Calculations.GetIntensity(InterpolationType.CubicSpline, cPlanes[i].Angle, gAngle) *
                                 IntensityFactor;
            }

            // Height values are in the settings' unit, which is feet after the imperial rounding
            // in the constructor.
            var heightPerStep = _settings.Height / _settings.StepCount;

            for (var j = 1; j <= _settings.StepCount; j++)
            {
                var height = j * heightPerStep;
                // Y of the lower edge of step row j. For indirect light the rows are counted
                // upward, so j = 1 lands on the bottom row.
                var yPosition = (_isIndirect ? _settings.StepCount - (j - 1) : j) * _coneStepInPx;

                double e;

                // In side-column mode, each cone's value is written one line above the previous
                // one, so the rows stack upward from the step line.
                if (_settings.IlluminanceAlignment != DCI.ConeIlluminanceAlignment.Centered)
                {
                    for (var i = 0; i < _beamAngles.Count; i++)
                    {
                        var intensity = intensities[i];

                        var gAngle = GetGAngleForHalfBeam(_beamAngles[i]);

                        // For indirect light gAngle is 180° − half-beam, so this recovers the
                        // half-beam angle measured from the vertical.
                        var adjustedGAngle = _isIndirect ? 180.0 - gAngle : gAngle;
                        
                        // Illuminance at the cone edge is I / (h / cos γ)² · cos γ, which equals
                        // I·cos³γ / h². For example, 1000 cd at h = 2 and γ = 30° gives
                        // 1000·0.6495/4 ≈ 162.
                        e = intensity / Math.Pow(height / Math.Cos(adjustedGAngle.ToRadian()), 2.0) *
                            Math.Cos(adjustedGAngle.ToRadian());

                        DrawIlluminanceValueLeftOrRight(yPosition, cPlanes[i].Angle, gAngle, e, true);

                        yPosition -= Canvas.PtToPx(_settings.FontSizeNormalInPt) + HalfLineSpacing;
                    }
                }

                // On-axis illuminance is the axial intensity over the height squared. It is the
                // only value drawn in centered mode.
                e = intensities.Last() / Math.Pow(height, 2.0);

                if (_settings.IlluminanceAlignment == DCI.ConeIlluminanceAlignment.Centered)
                {
                    DrawIlluminanceValueCentered(yPosition, e);
                    continue;
                }

                DrawIlluminanceValueLeftOrRight(yPosition, gFactor, 0.0, e, false);
            }
        }

        /// <summary>
        /// Only the y of origin is used; the value is centered on the full plot width. Direct rows
        /// sit one text line above the step line, and indirect rows sit one font height below the
        /// step's top edge. F0 rounds 162.4 to "162".
        /// </summary>
        private void DrawIlluminanceValueCentered(int yPosition, double intensity)
        {
            var illuminanceStyle = _centerStyle;

            if (_settings.ShowIlluminanceValuesInBold)
            {
                illuminanceStyle.FontWeight = FontWeight.Bold;
            }

            var fontSizeInPx = Canvas.PtToPx(Settings.FontSizeNormalInPt);

            var origin = _isIndirect
                ? new Point2D(AoI.Extension.Width + FrameDistance,
                    yPosition - _coneStepInPx + fontSizeInPx)
                : new Point2D(AoI.Extension.Width + FrameDistance,
                    (yPosition - fontSizeInPx));

            var illuminanceValue = string.Format(CultureInfo.InvariantCulture, "{0:F0}", intensity);
            var size = _settings.ShowIlluminanceValuesInBold
                ? MeasureText(illuminanceValue, _settings.FontName, _settings.FontSizeNormalInPt,
                    FontType.Normal, FontWeight.Bold)
                : MeasureText(illuminanceValue, _settings.FontName, _settings.FontSizeNormalInPt,
                    FontType.Normal, FontWeight.Normal);

            Canvas.Childrens.Add(Gfx.Text(
                illuminanceValue,
                AoI.Extension.Width / 2,
                origin.Y,
                size.Width, illuminanceStyle));
        }

        /// <summary>
        /// Writes one row in the side column: a left label at the column start and a right-aligned
        /// value at the plot edge. For indirect light the rows begin at the top of the step band
        /// and move down by curveCount text lines.
        /// </summary>
        private void DrawIlluminanceValueLeftOrRight(int yPosition, double planeAngle, double beamAngle,
            double intensity, bool showC)
        {
            var curveCount = _beamAngles.Count + 1;

            var origin = _isIndirect
                ? new Point2D(AoI.Extension.Width - _legendWidth + FrameDistance, yPosition - _coneStepInPx + curveCount * _textHeightInPx)
                : new Point2D(AoI.Extension.Width - _legendWidth + FrameDistance, (yPosition - _textHeightInPx));

            // Cone rows show the plane label, such as "E(C90)", and the angle centered in the
            // column. The axis row shows only "E(0°)" or "E(180°)", taken from the angle passed
            // in.
            if (showC)
            {
                var planeAngleStr = $"E(C{planeAngle:F0})";
                var size = MeasureText(planeAngleStr, _settings.FontName, _settings.FontSizeNormalInPt,
                    FontType.Normal, FontWeight.Normal);

                Canvas.Childrens.Add(
                    Gfx.Text(planeAngleStr, origin.X, origin.Y, size.Width, _leftStyle));

                var beamAngleStr = string.Format(CultureInfo.InvariantCulture, "{0:F1}°", beamAngle);
                var beamAngleSize = MeasureText(beamAngleStr, _settings.FontName, _settings.FontSizeNormalInPt,
                    FontType.Normal, FontWeight.Normal);

                Canvas.Childrens.Add(
                    Gfx.Text(beamAngleStr, AoI.Extension.Width - _legendWidth / 2, origin.Y,
                        beamAngleSize.Width, _centerStyle));
            }
            else
            {
                var planeAngleStr = $"E({planeAngle:F0}°)";
                var size = MeasureText(planeAngleStr, _settings.FontName, _settings.FontSizeNormalInPt,
                    FontType.Normal, FontWeight.Normal);

                Canvas.Childrens.Add(
                    Gfx.Text(planeAngleStr, origin.X, origin.Y, size.Width, _leftStyle));
            }

            var illuminanceStyle = _rightStyle;

            if (_settings.ShowIlluminanceValuesInBold)
            {
                illuminanceStyle.FontWeight = FontWeight.Bold;
            }

            var illuminanceValue = string.Format(CultureInfo.InvariantCulture, "{0:F0}", intensity);
            var illuminanceSize = MeasureText(illuminanceValue, _settings.FontName, _settings.FontSizeNormalInPt,
                FontType.Normal, FontWeight.Normal);

            Canvas.Childrens.Add(
                Gfx.Text(illuminanceValue, AoI.Extension.Width - FrameDistance,
                    origin.Y, illuminanceSize.Width, illuminanceStyle));
        }

        /// <summary>
        /// Computes the step height in pixels the same way as GetCoordinateSystem. For each step it
        /// writes the height value (F1) at the left and, in side-column mode, one diameter per
        /// cone, centered over the cone area.
        /// </summary>
        private void DrawOffsetsAndDiameter()
        {
            var curveCount = _beamAngles.Count + 1;
            var coneStepInPx = AoI.Extension.Height / _settings.StepCount;
            var heightPerStep = _settings.Height / _settings.StepCount;
            var diameterCenter = (AoI.Extension.Width - _legendWidth) / 2;

            var diameterStyle = _centerStyle;

            if (_settings.ShowDiameterValuesInBold)
            {
                diameterStyle.FontWeight = FontWeight.Bold;
            }

            for (var j = 1; j <= _settings.StepCount; j++)
            {
                var height = j * heightPerStep;
                // Top of the text line just above the step's lower edge. Indirect rows use the
                // same bottom-up numbering as DrawIlluminances.
                var coordinateY = (_isIndirect ? _settings.StepCount - (j - 1) : j) * coneStepInPx - _textHeightInPx;

                if (_settings.ShowHeightValues)
                {
                    // heightValue
                    var valueStr = string.Format(CultureInfo.InvariantCulture, "{0:F1}", height);
                    var size = MeasureText(valueStr, _settings.FontName, _settings.FontSizeNormalInPt,
                        FontType.Normal, FontWeight.Normal);

                    Canvas.Childrens.Add(
                        _isIndirect
                            ? Gfx.Text(valueStr, FrameDistance, coordinateY - coneStepInPx + 2 * _textHeightInPx,
                                size.Width, _leftStyle)
                            : Gfx.Text(valueStr, FrameDistance, coordinateY, size.Width, _leftStyle)
                    );
                }

                if (_settings.IlluminanceAlignment != DCI.ConeIlluminanceAlignment.Centered && _settings.ShowDiameterValues)
                {
                    for (var i = 0; i < _beamAngles.Count; i++)
                    {
                        var gAngle = GetGAngleForHalfBeam(_beamAngles[i]);

                        // Cone diameter at that height is 2·h·tan(γ), so h = 2 at 30° gives 2.31.
                        // Abs is needed because tan of an indirect gamma above 90° is negative.
                        var x = 2 * j * heightPerStep * Math.Tan(gAngle.ToRadian());

                        var xStr = string.Format(CultureInfo.InvariantCulture, "{0:F2}", Math.Abs(x));
                        var size = MeasureText(xStr, _settings.FontName, _settings.FontSizeNormalInPt,
                            FontType.Normal, FontWeight.Normal);

                        // Direct diameters stack upward one text line per cone. Indirect ones
                        // stack from the band top downward.
                        var text = _isIndirect
                            ? Gfx.Text(xStr, diameterCenter, coordinateY - coneStepInPx + (curveCount - i + 1) * _textHeightInPx, size.Width,
                                diameterStyle)
                            : Gfx.Text(xStr, diameterCenter, coordinateY - i * _textHeightInPx - HalfLineSpacing,
                                size.Width, diameterStyle);

                        Canvas.Childrens.Add(text);
                    }
                }
            }
        }

        /// <summary>
        /// Splits the plot width minus the margins into three equal boxes. The height caption goes
        /// on the left. The diameter and illuminance captions are placed at the centers of their
        /// areas and at the right edge, or only the illuminance caption is centered when there is
        /// no side column.
        /// </summary>
        private void DrawColumnDescription(Point2D p)
        {
            var columnBoxWidth = (AoI.Extension.Width - (2 * FrameDistance)) / 3;

            if (!_isIndirect && _settings.IlluminanceAlignment == DCI.ConeIlluminanceAlignment.Centered)
            {
                p.Y += (2 * HalfLineSpacing);
            }
            else
            {
                p.Y += HalfLineSpacing;
            }

            Canvas.Childrens.Add(
                Gfx.Text(_settings.TextForHeightDistance ?? "", p.X, p.Y, columnBoxWidth, _legendLeftStyle));

            p.X += columnBoxWidth;

            if (_settings.IlluminanceAlignment == DCI.ConeIlluminanceAlignment.Centered)
            {
                Canvas.Childrens.Add(
                    Gfx.Text(_settings.TextForIlluminance ?? "", AoI.Extension.Width / 2, p.Y, columnBoxWidth,
                        _legendCenterStyle));
            }
            else
            {
                Canvas.Childrens.Add(
                    Gfx.Text(_settings.TextForConeDiameter ?? "", (AoI.Extension.Width - _legendWidth) / 2, p.Y,
                        columnBoxWidth, _legendCenterStyle));

                Canvas.Childrens.Add(
                    Gfx.Text(_settings.TextForIlluminance ?? "", AoI.Extension.Width - FrameDistance, p.Y,
                        columnBoxWidth,
                        _legendRightStyle));
            }
        }

        /// <summary>
        /// Starts one line plus 2·FrameDistance below p. Each plane gets a 5%-wide sample line in
        /// its own stroke and dash, followed by text such as "C0/C180 24.0°", with the optional
        /// beam-angle label placed in brackets.
        /// </summary>
        private void DrawPlaneLegend(Point2D p)
        {
            p.X = FrameDistance;
            p.Y += 2 * FrameDistance + Canvas.PtToPx(_settings.FontSizeNormalInPt);

            var lineLength = (int) (AoI.Extension.Width * 0.05);

            for (var i = 0; i < _beamAngles.Count; i++)
            {
                IStrokeStyle strokeStyle;
                if (_settings.PlaneConfiguration[i].LineType == DCI.LineType.Dashed)
                {
                    var dashArray = Gfx.DashArray(_settings.PlaneConfiguration[i].DashStyle.Solid,
                        _settings.PlaneConfiguration[i].DashStyle.Gap);
                    strokeStyle = Gfx.StrokeStyle(1.0, _settings.PlaneConfiguration[i].PathColor,
                        dashArray);
                }
                else
                {
                    strokeStyle = Gfx.StrokeStyle(1.0, _settings.PlaneConfiguration[i].PathColor);
                }

                Canvas.Childrens.Add(
                    Gfx.Line(p.X, p.Y,
                        p.X + lineLength, p.Y, strokeStyle));

                p.X += FrameDistance + lineLength;

                if (string.IsNullOrEmpty(_settings.TextForBeamAngle))
                {
                    Canvas.Childrens.Add(Gfx.Text(
                        string.Format(CultureInfo.InvariantCulture, "C{0:F0}/C{1:F0} {2:F1}°",
                            _settings.PlaneConfiguration[i].Angle, _settings.PlaneConfiguration[i].Angle + 180.0, _beamAngles[i]),
                        p.X, p.Y, AoI.Extension.Width, _legendLeftStyle));
                }
                else
                {
                    Canvas.Childrens.Add(Gfx.Text(
                        string.Format(CultureInfo.InvariantCulture, "C{0:F0}/C{1:F0} ({2}: {3:F1}°)",
                            _settings.PlaneConfiguration[i].Angle, _settings.PlaneConfiguration[i].Angle + 180.0,
                            _settings.TextForBeamAngle, _beamAngles[i]),
                        p.X, p.Y, AoI.Extension.Width, _legendLeftStyle));
                }

                p.X = FrameDistance;
                p.Y += HalfLineSpacing + Canvas.PtToPx(_settings.FontSizeNormalInPt);
            }
        }

        /// <summary>
        /// Draws a header bar with a white fill at alpha 192 across the width minus both frame
        /// widths. The user-defined header takes priority. When both it and the article number are
        /// requested, the article number goes into a second bar placed headerHeight − 1 lower, so
        /// the two bars overlap by one pixel.
        /// </summary>
        private void DrawHeaderContent(Point2D p)
        {
            var descriptionStyle = _legendLeftStyle;
            descriptionStyle.FontSize = _settings.FontSizeProductDescriptionInPt;
            descriptionStyle.BoxOrigin |= BoxOrigin.Center;

            var headerWidth = AoI.Extension.Width - (2.0 * _settings.FrameWidth);
            var headerHeight = Canvas.PtToPx(_settings.FontSizeProductDescriptionInPt) + 2 * HalfLineSpacing;

            var background = Gfx.StrokeAndFillStyle(_settings.FrameWidth, DialColors.Transparent,
                new DialColorWrapper(
                    DialColors.White.Red,
                    DialColors.White.Green,
                    DialColors.White.Blue,
                    192
                ));

            var headerBox =
                Gfx.Rectangle(_settings.FrameWidth, _settings.FrameWidth, headerWidth, headerHeight, background);

            var userDefinedHeaderAvailable = !string.IsNullOrEmpty(_settings.UserDefinedHeader);

            if (userDefinedHeaderAvailable)
            {
                Canvas.Childrens.Add(headerBox);
                Canvas.Childrens.Add(Gfx.Text(
                    _settings.UserDefinedHeader, FrameDistance, 0, headerWidth, descriptionStyle)
                );
            }

            if (!userDefinedHeaderAvailable && _settings.UseArticleNumberInHeader)
            {
                Canvas.Childrens.Add(headerBox);
                Canvas.Childrens.Add(Gfx.Text(
                    Data.ArticleNumber, FrameDistance, 0, headerWidth, descriptionStyle)
                );
            }

            if (userDefinedHeaderAvailable && _settings.UseArticleNumberInHeader)
            {
                // draw another header box under the user defined header box
                var secondHeader = Gfx.Rectangle(_settings.FrameWidth, _settings.FrameWidth + headerHeight - 1, 
                    headerWidth, headerHeight, background);
                Canvas.Childrens.Add(secondHeader);

                Canvas.Childrens.Add(Gfx.Text(
                    Data.ArticleNumber, FrameDistance, headerHeight - 1, headerWidth, descriptionStyle)
                );
            }
        }

        // just whacked in to the stats to get the available C-planes
        private bool ConfigurePlanes()
        {
            // Rebuilt on every call because IsAvailable, ValidateAndThrow and Create each run it.
            // Removals from PlaneConfiguration persist in the settings.
            _beamAngles.Clear();
            var indicesToRemove = new List<int>();
            for (int i = 0; i < _settings.PlaneConfiguration.Count; i++)
            {
                double beamAngle = 0;
                double cPlane = _settings.PlaneConfiguration[i].Angle;

                // The beam angle is looked up for the direct distribution whatever the chart's
                // orientation. A plane without one is dropped with a warning.
                if (Data.Calculations.TryGetBeamAngleForCPlane(cPlane, out beamAngle, LdcType.Direct))
                {
                    _beamAngles.Add(beamAngle);
                }
                else
                {
                    indicesToRemove.Add(i);
                    MsgHandler.SendMessage(this,
                        new ErrorHandling.Public.MessageEventArgs(ErrorHandling.Public.MessageType.Warning,
                            $"C{cPlane} and C{cPlane + 180.0} not symmetrical!"));
                }
            }

            // Removing from the highest index down keeps the lower indices valid. For example,
            // removing 3 before 1 leaves the former index 1 unchanged until it is removed.
            foreach (var removeIndex in indicesToRemove.OrderByDescending(index => index))
            {
                _settings.PlaneConfiguration.RemoveAt(removeIndex);
            }

            // if a cone beam angle is 90°, a chart with cones will crash at tan(beam) calculation
            if (AreSomeBeamAngles90(_beamAngles))
            {
                // Reports a warning and returns false, which callers treat as an invalid plane
                // configuration.
                MsgHandler.SendMessage(this,
                    new ErrorHandling.Public.MessageEventArgs(
                        ErrorHandling.Public.MessageType.Warning, "Beam angles are 90°!"));
                return false;
            }

            if (_beamAngles.Count > 1)
            {
                // Only runs with two or more angles, since one angle cannot repeat. Distinct keeps
                // the first occurrence order. The plane entries of repeated angles are removed too.
                for (var i = _beamAngles.Count - 1; i > 0; i--)
                {
                    // For example, angles [20, 30, 20]: at i = 2, IndexOf(20) is 0, so plane 2 is
                    // removed, and Distinct then leaves [20, 30], still aligned with the planes.
                    if (_beamAngles.IndexOf(_beamAngles[i]) < i)
                    {
                        _settings.PlaneConfiguration.RemoveAt(i);
                    }
                }

                _beamAngles = _beamAngles.Distinct().ToList();
            }

            return true;
        }

        /// <summary>
        /// BottomLeft keeps the position inside the legend strip. Otherwise the caption goes to the
        /// top-left corner for direct light, or one text line plus HalfLineSpacing above the plot
        /// bottom for indirect light, which puts it at the open end of the cones.
        /// </summary>
        private Point2D GetPositionForColumnDescription(Point2D position)
        {
            var fontSizeInPx = Canvas.PtToPx(Settings.FontSizeNormalInPt);

            if (_settings.ColumnDescriptionAlignment == DCI.ConeColumnDescriptionAlignment.BottomLeft)
            {
                return position;
            }

            if (!_isIndirect)
            {
                return new Point2D(FrameDistance, FrameDistance);
            }

            return new Point2D(
                FrameDistance,
                AoI.Extension.Height - fontSizeInPx - HalfLineSpacing
            );
        }

        /// <summary>
        /// Sets the result when any angle equals Std.C180Degree. The loop goes through the whole
        /// list, and an empty list gives false.
        /// </summary>
        private bool AreSomeBeamAngles90(IList<double> beamAngles)
        {
            var areSomeBanglesNinety = false;
            for (int a = 0; a < beamAngles.Count; a++)
            {
                areSomeBanglesNinety |= beamAngles[a].Equals(Std.C180Degree);
            }

            return areSomeBanglesNinety;
        }

        /// <summary>
        /// Only the C0 and C90 planes are checked. The Try result is not used, so the out value
        /// decides, and the loop stops at the first angle of 180 or more.
        /// </summary>
        private bool AreBeamAngles180OrGreater(ILightDistributionCalculator calculator)
        {
            var bAngleAbove180 = false;
            var cPlanes = new List<double>
            {
                0.0,
                90.0
            };

            foreach (var c in cPlanes)
            {
                calculator.TryGetBeamAngleForCPlane(c, out double beamAngle);
                if (beamAngle >= 180)
                {
                    bAngleAbove180 = true;
                    break;
                }
            }

            return bAngleAbove180;
        }
    }
}
