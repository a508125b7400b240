/*
 * Renders a hemispherical transmission chart: a polar diagram with azimuth running around a circle
 * and rings stepping outward from the centre, coloured by transmission values through a colour
 * table of value ranges. Create drives the sequence: it reserves a legend strip below the plot and
 * draws the legend. It then fills the plot with either a shaded raster of the sky model's triangle
 * mesh, clipped to the outer circle, or one labelled disc per sky patch, and overlays the axis
 * grid and frame last. Colours come from the sky model's values, while patch labels read the
 * settings array, which the constructor scales to percent.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Collections.Generic;
using Dial.PhotometrySuite.Charts.DataInterface;
using Dial.PhotometrySuite.Charts.Public;
using Dial.PhotometrySuite.Core.DataInterface;
using Dial.PhotometrySuite.Core.MathFunctions;
using Dial.PhotometrySuite.ErrorHandling;
using Dial.PhotometrySuite.Gfx.Factory;
using Dial.PhotometrySuite.Gfx.Interface;
using Dial.PhotometrySuite.Gfx.Interface.Base;
using Dial.PhotometrySuite.Charts.Spectral_CIE;

namespace Dial.PhotometrySuite.Charts.Tregenza
{
    internal class HemisphericalTransmissionChart : Chart, IHemisphericalTransmissionChart
    {
        /// <summary>
        /// Pixels per unit of a mesh direction; a direction component of 1.0 lands 240 px from the
        /// plot centre.
        /// </summary>
        private const int ScaleFactor = 240;

        private readonly TextStyle                      _legendHugeTextStyle;
        private readonly TextStyle                      _legendSmallTextStyle;
        private readonly IHemisphericalTransmissionChartSettings _settings;
        private readonly TregenzaSkyModel                        _skymodel;
        private readonly TextStyle                               _textStyle;
        /// <summary>
        /// Collects the three projected, rounded corner points of each triangle rasterised by
        /// CreateBackround, in mesh order.
        /// </summary>
        private readonly List<Point2D[]>                _triangles = new List<Point2D[]>();

        /// <summary>
        /// Forces a 600 px canvas, builds the sky model, then scales the settings' transmission
        /// values to percent and derives the text styles. The sky model is created before the
        /// scaling loop runs.
        /// </summary>
        public HemisphericalTransmissionChart(IHemisphericalTransmissionChartSettings settings) : base(Dial.PhotometrySuite.ErrorHandling.Module.CreateMessageHandler(), settings)
        {
            _settings            = settings;
            _settings.Dimensions = new CanvasSize(600);
            _skymodel            = TregenzaSkyModel.Create(settings.TransmissionValues);
            // Multiplies in place, so 0.42 becomes 42; the patch labels and the "%" unit text rely
            // on this percent scale.
            for (var ctr = 0; ctr < _settings.TransmissionValues.Length; ctr++)
                _settings.TransmissionValues[ctr] *= 100;

            _textStyle = new TextStyle
            {
                FontName        = _settings.FontName, FontSize = _settings.FontSizeHugeInPt,
                Background      = StdBackground, FontColor     = StdFontColor,
                FontWeight      = FontWeight.Bold, TextAlignment = TextAlignment.Centre,
                BoxOrigin       = BoxOrigin.Left
            };

            // The legend styles are copies of the bold centred style, changed to normal weight,
            // left aligned and anchored at the upper left; the small style differs only in font
            // size.
            _legendHugeTextStyle                 = new TextStyle(_textStyle);
            _legendHugeTextStyle.FontSize        = _settings.FontSizeHugeInPt;
            _legendHugeTextStyle.FontWeight      = FontWeight.Normal;
            _legendHugeTextStyle.BoxOrigin       = BoxOrigin.UpperLeft;
            _legendHugeTextStyle.TextAlignment   = TextAlignment.Left;
            _legendSmallTextStyle                = new TextStyle(_legendHugeTextStyle);
            _legendSmallTextStyle.FontSize       = _settings.FontSizeSmallInPt;
        }

        public override bool IsAvailable() { return true; }

        public override void ValidateAndThrow() { }

        /// <summary>
        /// Call order matters: the legend height must be known before the area of interest is
        /// sized, and the grid and frame are added after the fill so they are drawn over it.
        /// </summary>
        public override IBitmapWrapper Create(GfxFormat gfxFormat)
        {
            base.Create(gfxFormat);

            InitializeCanvas();

            GetCoordinateSystem(GetLegendHeight());

            DrawLegend();

            if (_settings.DrawInterpolated)
            {
                // The clip circle uses the same radius as the outer axis circle, Centre.X - 65, so
                // the raster shows only inside the plot; the clip path is added to the definitions
                // as well as referenced by the image.
                var clippath = Gfx.ClipPath("tregenza",
                                            Gfx.Circle(AoI.Centre, AoI.Centre.X - 65, null, null));

                // The bitmap covers the whole area of interest; pixels outside every triangle stay
                // white but are hidden by the clip.
                var pixel = CreateBackround(AoI.Extension.Width, AoI.Extension.Height);
                Canvas.Childrens.Add(Gfx.Image(0, 0, AoI.Extension.Width, AoI.Extension.Height, pixel, clippath));
                Canvas.Definitions.Add(clippath);
            }
            else
            {
                DrawCircleTransmissionDegrees(15);
            }

            DrawCoordinateSystem();

            DrawFrame();

            return new BitmapWrapper(Canvas.Transform());
        }


        protected override void DrawLegend()
        {
            // Starts at the left frame margin just below the area of interest, inside the strip
            // reserved by GetLegendHeight.
            var p = new Point2D(FrameDistance, AoI.Extension.Height + FrameDistance);

            if (_settings.ShowValueUnit)
            {
                p.Y += HalfLineSpacing;
                // The unit text box is half the width between the frame margins.
                var w = (AoI.Extension.Width - 2 * FrameDistance) / 2;
                Canvas.Childrens.Add(Gfx.Text($"{_settings.TransmissionText} %", p.X, p.Y, w, _legendHugeTextStyle));
            }

            if (_settings.ShowColourTable)
            {
                p.X =  FrameDistance;
                p.Y += Canvas.PtToPx(_settings.FontSizeHugeInPt);
                // Swatch width splits Centre.X evenly over the entries, with truncation; for
                // example, Centre.X 300 with 10 entries gives 30 px swatches placed side by side.
                var width = Convert.ToInt32(AoI.Centre.X / _settings.ColorTable.Count);

                for (var ctr = 0; ctr < _settings.ColorTable.Count; ctr++)
                {
                    var circleBrushAndPen            = GetCircleBrushAndPen(_settings.ColorTable[ctr].Item2);
                    circleBrushAndPen.StrokeColor = circleBrushAndPen.FillColor;
                    Canvas.Childrens.Add(Gfx.Rectangle(p.X + ctr * width, p.Y, width, 12.0, circleBrushAndPen));
                    // Moves down to the label row under the 12 px swatch; the matching subtraction
                    // at the end of the loop restores Y, so every swatch sits on the same row.
                    p.Y += 2 * FrameDistance                   + Canvas.PtToPx(_settings.FontSizeSmallInPt);

                    // Each swatch is labelled with its lower bound; the last entry also prints its
                    // upper bound one swatch further right, closing the scale.
                    if (ctr == 0)
                        Canvas.Childrens.Add(Gfx.Text(string.Format(CultureInfo.InvariantCulture, "{0}",
                                                                       _settings.ColorTable[ctr].Item2),
                                                                       p.X + ctr * width, p.Y, width, _legendSmallTextStyle));
                    else if (ctr == _settings.ColorTable.Count-1)
                    {
                        Canvas.Childrens.Add(Gfx.Text(string.Format(CultureInfo.InvariantCulture, "{0}",
                                                                    _settings.ColorTable[ctr].Item2),
                                                      p.X + ctr * width, p.Y, width, _legendSmallTextStyle));

                        Canvas.Childrens.Add(Gfx.Text(string.Format(CultureInfo.InvariantCulture, "{0}",
                                                                    _settings.ColorTable[ctr].Item3),
                                                      p.X               + ctr * width + width, p.Y, width,
                                                      _legendSmallTextStyle));
                    }    
                    else
                    {
                        Canvas.Childrens.Add(Gfx.Text(string.Format(CultureInfo.InvariantCulture, "{0}",
                                                                    _settings.ColorTable[ctr].Item2),
                                                      p.X + ctr * width, p.Y, width, _legendSmallTextStyle));
                    }
                    p.Y -= 2 * FrameDistance + Canvas.PtToPx(_settings.FontSizeSmallInPt);
                }
            }
        }

        /// <summary>
        /// Height reserved below the plot: 0 when the legend is hidden; otherwise the sum of the
        /// unit line (two frame gaps plus the huge font in px) and the colour row (15 px plus two
        /// frame gaps plus the normal font in px).
        /// </summary>
        protected override int GetLegendHeight()
        {
            if (!_settings.ShowLegend)
                return 0;

            var h = 0;
            if (_settings.ShowValueUnit)
                h += 2 * FrameDistance + Canvas.PtToPx(_settings.FontSizeHugeInPt);

            if (_settings.ShowColourTable)
                h += 15 + 2 * FrameDistance + Canvas.PtToPx(_settings.FontSizeNormalInPt);

            return h;
        }

        protected override void GetCoordinateSystem(int legendHeight)
        {
            // The plot area spans the full canvas width and the canvas height minus the legend
            // strip, anchored at the top-left corner.
            var extension = new Size2D(CanvasWidth, CanvasHeight - legendHeight);
            var origin = new Point2D(0, 0);
            AoI = new AoI(extension, origin, _settings.FrameWidth, _settings.DrawFrame);
        }

        protected override void DrawCoordinateSystem()
        {
            const int customWidth    = 25;
            var       originX        = AoI.Centre.X;
            var       originY        = AoI.Centre.Y;
            // The outer circle is inset 65 px from the centre's X, leaving room for the tick
            // labels outside it.
            var       circleRadius   = originX - 65;
            var       axisTextStyle  = _textStyle;
            axisTextStyle.FontWeight = FontWeight.Normal;
            axisTextStyle.FontSize   = _settings.FontSizeNormalInPt;

            IStrokeAndFillStyle strokeAndFillStyle = Gfx.StrokeAndFillStyle(Settings.CoordSysWidth, DialColors.Black, StdTransparent);
            Canvas. Childrens.Add(Gfx.Circle(originX, originY, circleRadius, strokeAndFillStyle));

            // 24 ticks at 15° steps. GetProjectedVector returns a unit direction, so scaling by
            // circleRadius puts the tick start on the circle. Even ticks extend 5% outward, odd
            // ones 2%, and even ticks get a label a further 5% out, at 1.1025 × radius.
            for (var ctr = 0; ctr < 24; ctr++)
            {
                var phi    = ctr * 15.0;
                var vector = GetProjectedVector(-phi.ToRadian(), 45.0.ToRadian());
                vector.Scale(circleRadius);
                var ptStart = new Point2D(Convert.ToInt32(originX + vector.X), Convert.ToInt32(originY + vector.Y));
                vector.Scale(ctr%2 == 0 ? 1.05 : 1.02);
                var ptEnd = new Point2D(Convert.ToInt32(originX + vector.X), Convert.ToInt32(originY + vector.Y));
                Canvas.Childrens.Add(Gfx.Line(ptStart, ptEnd, strokeAndFillStyle));
                if (ctr % 2 == 0)
                {
                    vector.Scale(1.05);
                    var ptText = new Point2D(Convert.ToInt32(originX + vector.X), Convert.ToInt32(originY + vector.Y));
                    Canvas.Childrens.Add(Gfx.Text(string.Format(CultureInfo.InvariantCulture, "{0:F0}°", ctr * 15), ptText.X, ptText.Y,
                                                  customWidth, axisTextStyle));
                }
            }

            // Integer ring spacing: for example, a circle radius of 235 with 9 theta values gives
            // 26 px rings. The loop starts at ring 0 (a zero-radius circle) and stops one short of
            // the outer circle, which is drawn above.
            var radius = circleRadius / _settings.ThetaValues.Length;
            for (var ctr = 0; ctr < _settings.ThetaValues.Length; ctr++)
                Canvas.Childrens.Add(Gfx.Circle(originX, originY, radius * ctr, strokeAndFillStyle));

            // A radial scale line runs from the centre to the right edge. Its labels at 0, 3, 6
            // and 9 ring spacings (0, 78, 156 and 234 px in the example) carry fixed 0° to 90°
            // text.
            Canvas.Childrens.Add(Gfx.Line(originX, originY, originX + circleRadius, originY, strokeAndFillStyle));
            Canvas.Childrens.Add(Gfx.Line(originX, originY, originX, originY + 5, strokeAndFillStyle));
            Canvas.Childrens.Add(Gfx.Text("0°", originX, originY + 8, customWidth, _textStyle));
            Canvas.Childrens.Add(Gfx.Text("30°", originX + 3 * radius, originY + 8, customWidth, _textStyle));
            Canvas.Childrens.Add(Gfx.Text("60°", originX + 6 * radius, originY + 8, customWidth, _textStyle));
            Canvas.Childrens.Add(Gfx.Text("90°", originX + 9 * radius, originY + 8, customWidth, _textStyle));
        }

        /// <summary>
        /// Draws eight rings of patches; ring ctr holds PhiPerCircle[ctr] discs spaced evenly in
        /// azimuth. Its centre distance is ctr × radius × 2.2 (33 px per ring for radius 15), so
        /// ring 0 sits at the plot centre. The running index walks the value arrays ring by ring,
        /// so they must hold at least the sum of the eight patch counts.
        /// </summary>
        private void DrawCircleTransmissionDegrees(double radius)
        {
            var index = 0;
            for (var ctr = 0; ctr < 8; ctr++)
            {
                var angle = 360.0 / _skymodel.PhiPerCircle[ctr];
                for (var ctrInner = 0; ctrInner < _skymodel.PhiPerCircle[ctr]; ctrInner++)
                {
                    var phi = ctrInner * angle;
                    // Only the direction is used, because the projected vector is normalised; the
                    // ring's theta angle does not change the distance from the centre.
                    var vector = GetProjectedVector(-phi.ToRadian(), _skymodel.ThetaAngles[ctr].ToRadian());
                    vector.Scale(ctr * radius * 2.2);
                    var circleBrushAndPen = GetCircleBrushAndPen(_skymodel.TransmissionValues[index]);
                    var p = new Point2D(Convert.ToInt32(AoI.Centre.X + vector.X), Convert.ToInt32(AoI.Centre.Y + vector.Y));
                    Canvas.Childrens.Add(Gfx.Circle(p, radius,circleBrushAndPen));
                    // The label uses the percent-scaled settings value, rounded to a whole number
                    // by the F0 format.
                    Canvas.Childrens.Add(Gfx.Text(string.Format(CultureInfo.InvariantCulture, "{0:F0}",
                                                                _settings.TransmissionValues[index]),
                                                  p.X, p.Y, radius, _textStyle));
                    index++;
                }
            }
        }

        /// <summary>
        /// Rounds the value and keeps the colour of the last table entry whose half-open range
        /// [Item2, Item3) contains it; with no match the fill stays transparent. For example, 42.6
        /// rounds to 43 and matches an entry 40 to 50.
        /// </summary>
        private IStrokeAndFillStyle GetCircleBrushAndPen(double value)
        {
            var roundedValue = Math.Round(value);
            var color        = DialColors.Transparent;
            foreach (var item in _settings.ColorTable.Where(t => roundedValue >= t.Item2 && roundedValue < t.Item3))
                color = item.Item1;

            return Gfx.StrokeAndFillStyle(Settings.CoordSysWidth, Settings.FrameColor, color);
        }

        private byte[] CreateBackround(int width, int height)
        {
            // Row-major pixel buffer, pixel (x, y) at y * width + x, filled with white before
            // triangles overwrite covered pixels.
            var bmp = new DialColorWrapper[width*height];
            var transparent = DialColors.White;
            for (var ctr = 0; ctr < bmp.Length; ctr++)
                bmp[ctr] = transparent;

            // Each triangle's corners are its directions, picked through its Indexes, scaled by
            // ScaleFactor and offset to the plot centre. Their colours come from the transmission
            // values at the same indexes.
            foreach (var triangle in _skymodel.Mesh)
            {
                var colors = new DialColorWrapper[3];
                colors[0] = GetColor(_skymodel.TransmissionValues[triangle.Indexes[0]]);
                colors[1] = GetColor(_skymodel.TransmissionValues[triangle.Indexes[1]]);
                colors[2] = GetColor(_skymodel.TransmissionValues[triangle.Indexes[2]]);
                var points = new Point2D[3];

                var m1X = triangle.Directions[triangle.Indexes[0]].X*ScaleFactor;
                var m1Y = triangle.Directions[triangle.Indexes[0]].Y*ScaleFactor;
                points[0] = new Point2D(Convert.ToInt32(m1X) + AoI.Centre.X, Convert.ToInt32(m1Y) + AoI.Centre.Y);

                m1X       = triangle.Directions[triangle.Indexes[1]].X*ScaleFactor;
                m1Y       = triangle.Directions[triangle.Indexes[1]].Y*ScaleFactor;
                points[1] = new Point2D(Convert.ToInt32(m1X) + AoI.Centre.X, Convert.ToInt32(m1Y) + AoI.Centre.Y);

                m1X       = triangle.Directions[triangle.Indexes[2]].X*ScaleFactor;
                m1Y       = triangle.Directions[triangle.Indexes[2]].Y*ScaleFactor;
                points[2] = new Point2D(Convert.ToInt32(m1X) + AoI.Centre.X, Convert.ToInt32(m1Y) + AoI.Centre.Y);

                RasterizeTriangle(ref points[0], ref colors[0], ref points[1], ref colors[1], ref points[2], ref colors[2] ,bmp, width, height);
                _triangles.Add(points);
            }

            return BitmapFactory.GetBitmapFromPixelAsByteArray(width, height, bmp);
        }

        /// <summary>
        /// Fills the triangle's bounding box, clipped to the bitmap, and interpolates the three
        /// vertex colours by normalised edge weights. Only pixels with all three weights
        /// non-negative are written. The loops stop before maxX and maxY, so the last column and
        /// row of the box are not visited.
        /// </summary>
        private void RasterizeTriangle(ref Point2D a, ref DialColorWrapper ac, ref Point2D b, ref DialColorWrapper bc, ref Point2D c,
                                       ref DialColorWrapper cc, DialColorWrapper[] bmp, int width, int height)
        {
            var r1 = ac.Red;
            var g1 = ac.Green;
            var b1 = ac.Blue;

            var r2 = bc.Red;
            var g2 = bc.Green;
            var b2 = bc.Blue;

            var r3 = cc.Red;
            var g3 = cc.Green;
            var b3 = cc.Blue;


            // bounding rectangle around triangle
            var minX = Math.Min(Math.Min(a.X, b.X), c.X);
            var minY = Math.Min(Math.Min(a.Y, b.Y), c.Y);
            var maxX = Math.Max(Math.Max(a.X, b.X), c.X);
            var maxY = Math.Max(Math.Max(a.Y, b.Y), c.Y);

            // clip to bitmap
            minX = Math.Max(minX, 0);
            minY = Math.Max(minY, 0);
            maxX = Math.Min(maxX, width - 1);
            maxY = Math.Min(maxY, height - 1);

            // p moves in step with x and y so the edge weights can be taken at the current pixel;
            // X is reset to minX at each new row.
            var p = new Point2D(minX, minY);
            for (var y = p.Y; y < maxY; ++y)
            {
                for (var x = p.X; x < maxX; ++x)
                {
                    var w0 = GetTriangleOrientation(ref b, ref c, ref p);
                    var w1 = GetTriangleOrientation(ref c, ref a, ref p);
                    var w2 = GetTriangleOrientation(ref a, ref b, ref p);

                    // The weights sum to twice the signed triangle area, so each weight divided by
                    // the sum is a barycentric share. At vertex a, w0 equals the sum and w1 = w2 =
                    // 0, giving exactly a's colour.
                    var wsum    = w0 + w1 + w2;
                    var r       = Dial.PhotometrySuite.Core.Module.MathToolBox.Clamp(r1 * w0 / wsum + r2 * w1 / wsum + r3 * w2 / wsum, 0, 255);
                    var g       = Dial.PhotometrySuite.Core.Module.MathToolBox.Clamp(g1 * w0 / wsum + g2 * w1 / wsum + g3 * w2 / wsum, 0, 255);
                    var blue    = Dial.PhotometrySuite.Core.Module.MathToolBox.Clamp(b1 * w0 / wsum + b2 * w1 / wsum + b3 * w2 / wsum, 0, 255);
                    // Packs an opaque pixel: alpha 0xff in the top byte, then red, green and blue.
                    var rgbaInt = 0xff << 24 | (byte)r << 16 | (byte)g << 8 | (byte)blue;
                    var color   = new DialColorWrapper((uint)rgbaInt);
                    if (w0 >= 0 && w1 >= 0 && w2 >= 0)
                        bmp[y * width + x] = color;

                    p.X++;
                }
                p.X = minX;
                p.Y++;
            }
        }

        /// <summary>
        /// Same range lookup as GetCircleBrushAndPen, but returns a bare colour and falls back to
        /// white instead of transparent.
        /// </summary>
        private DialColorWrapper GetColor(double value)
        {
            var roundedValue = Math.Round(value);
            var color        = DialColors.White;
            foreach (var item in _settings.ColorTable.Where(t => roundedValue >= t.Item2 && roundedValue < t.Item3))
                color = item.Item1;

            return color;
        }

        /// <summary>
        /// r = sin(theta) scales both components equally, so for positive r the normalised result
        /// is just (cos phi, sin phi, 0), a unit direction.
        /// </summary>
        private Vector3D GetProjectedVector(double phiInRad, double thetaInRad)
        {
            var r = Math.Sin(thetaInRad);
            // cartesian coordinates
            return Vector3D.Normalize(new Vector3D(r*Math.Cos(phiInRad), r*Math.Sin(phiInRad), 0.0));

        }

        /// <summary>
        /// 2D cross product of v0→v1 and v0→v2. Its sign tells which side of the line v0–v1 point
        /// v2 lies on, zero means collinear, and its size is twice the triangle area. For example,
        /// (0,0), (2,0), (0,2) gives 4.
        /// </summary>
        private int GetTriangleOrientation(ref Point2D v0, ref Point2D v1, ref Point2D v2)
        {
            return (v1.X - v0.X) * (v2.Y - v0.Y) - (v1.Y - v0.Y) * (v2.X - v0.X);
        }
    }
}
