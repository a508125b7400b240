/*
 * Abstract base for glare rating charts. It maps a viewport from the settings, with Y pointing up,
 * onto a canvas whose longer side is TargetSize. Derived charts use its helpers to convert
 * positions and lengths and to add circles, lines, text and polygons to the canvas. Create sizes
 * and offsets the canvas to the converted viewport. The legend is empty with zero height, and the
 * area of interest covers the whole canvas.
 */
using Dial.PhotometrySuite.Charts.DataInterface.GlareRatingChart;
using Dial.PhotometrySuite.Core.DataInterface;
using static Dial.PhotometrySuite.Core.Module;
using Dial.PhotometrySuite.ErrorHandling;
using Dial.PhotometrySuite.Gfx.Factory;
using Dial.PhotometrySuite.Gfx.Interface;
using Dial.PhotometrySuite.Gfx.Interface.Base;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dial.PhotometrySuite.Charts.GlareRatingChart
{
    internal abstract class GlareRatingChart : Chart
    {
        protected GlareRatingChart (IGlareRatingChartSettings settings) : base (ErrorHandling.Module.CreateMessageHandler (), settings)
        {
        }

        /// <summary>
        /// Read again from the settings on every access, so each conversion below uses the current
        /// viewport; its width and height are the divisors of all the scaling.
        /// </summary>
        private SKRectI ViewBox => GlareRatingChartSettings.GetViewport ();

        /// <summary>
        /// A glare rating chart has no legend and no coordinate system of its own: each observer
        /// draws its angles and circles, and the area is the whole canvas.
        /// </summary>
        protected override void DrawLegend ()
        {
        }

        protected override int GetLegendHeight () => 0;

        protected override void GetCoordinateSystem (int legendHeight)
        {
            AoI = new AoI (new Size2D (CanvasWidth, CanvasHeight - legendHeight), Settings.FrameWidth, Settings.DrawFrame);
        }

        protected override void DrawCoordinateSystem ()
        {
        }

        /// <summary>
        /// An observer can be drawn when it is marked valid and has at least one glare rating
        /// (its maximum is drawn).
        /// </summary>
        protected static bool CanBeDrawn (IGlareRatingObserverData observer) =>
            observer is { IsValid: true, GlareRatingCalcResult: not null } && observer.GlareRatingCalcResult.GlareRatingValues.Any ();

        private IGlareRatingChartSettings GlareRatingChartSettings => (IGlareRatingChartSettings) Settings;

        private double TargetSize => GlareRatingChartSettings.TargetSize;

        /// <summary>
        /// The longer viewport side maps to TargetSize and the shorter side is scaled in
        /// proportion. For example, a 400×200 viewport with TargetSize 1000 gives TargetWidth 1000
        /// and TargetHeight 500.
        /// </summary>
        private double TargetWidth
        {
            get
            {
                if (ViewBox.Width <= ViewBox.Height)
                {
                    return (double) ViewBox.Width / ViewBox.Height * TargetSize;
                }

                return TargetSize;
            }
        }

        private double TargetHeight
        {
            get
            {
                if (ViewBox.Height <= ViewBox.Width)
                {
                    return (double) ViewBox.Height / ViewBox.Width * TargetSize;
                }

                return TargetSize;
            }
        }

        /// <summary>
        /// Lets the base set up drawing, then sizes and offsets the canvas to the viewport
        /// converted into canvas units. It returns null, so a bitmap only comes from a subclass
        /// override that draws its content and transforms the canvas.
        /// </summary>
        public override IBitmapWrapper Create(GfxFormat gfxFormat)
        {
            base.Create (gfxFormat);
            SKRectI viewport = GlareRatingChartSettings.GetViewport ();
            SKRectI viewboxRef = ToCanvas (viewport);
            InitializeCanvas ((int) viewboxRef.Width, (int) viewboxRef.Height, viewboxRef.Left, viewboxRef.Top);

            return null;
        }

        public IStrokeAndFillStyle CreateStrokeAndFill (double lineWidth,
                                                        DialColorWrapper strokeColor,
                                                        DialColorWrapper fillColor)
        {
            return Gfx.StrokeAndFillStyle (lineWidth, strokeColor, fillColor);
        }

        public IStrokeStyle CreateStroke (double lineWidth, DialColorWrapper strokeColor, IDashArray dash = null)
        {
            if (dash != null)
            {
                return Gfx.StrokeStyle (lineWidth, strokeColor, dash);
            }

            return Gfx.StrokeStyle (lineWidth, strokeColor);
        }

        public IDashArray CreateDashArray (double solid, double gap)
        {
            return Gfx.DashArray (solid, gap);
        }

        /// <summary>
        /// Both the centre and the radius are converted; the radius uses the length overload of
        /// ToCanvas, which is scaled by the longer viewport side.
        /// </summary>
        public void CreateCircle (Point2D centerPos, int radius, IStrokeAndFillStyle strokeAndFillStyle)
        {
            ICircle circle = Gfx.Circle (centerPos: ToCanvas (centerPos), radius: ToCanvas (radius),
                                         strokeAndFillStyle: strokeAndFillStyle);
            Canvas.Childrens.Add (circle);
        }

        public void CreateLine (Point2D p1, Point2D p2, IStrokeStyle strokeStyle)
        {
            ILine line = Gfx.Line (ToCanvas (p1), ToCanvas (p2), strokeStyle);

            Canvas.Childrens.Add (line);
        }

        /// <summary>
        /// Text whose font size is about zero is dropped before anything is added to the canvas.
        /// </summary>
        public void CreateText (string content, Point2D pos, TextStyle textStyle)
        {
            if (MathToolBox.ApproxZero (textStyle.FontSize))
            { return; }

            Point2D center = ToCanvas (pos);

            IText text = Gfx.Text (content, center.X, center.Y, 0, textStyle, isRichText : false);

            Canvas.Childrens.Add (text);
        }

        public void CreatePolygon (IEnumerable<Point2D> points, IStrokeAndFillStyle strokeAndFillStyle)
        {
            Point2D[] p = points.Select (ToCanvas).ToArray ();

            IPolygon polygon = Gfx.Polygon (points: p, strokeAndFillStyle: strokeAndFillStyle);

            Canvas.Childrens.Add (polygon);
        }

        /// <summary>
        /// X is scaled along the width. Y is flipped so that larger viewport Y values lie higher on
        /// the canvas, using (H − y + 2·Top) / H · TargetHeight. With the 400×200 viewport at Top
        /// 0, y = 0 maps to 500 and y = 200 maps to 0. Both results are truncated to int.
        /// </summary>
        private Point2D ToCanvas (Point2D point)
        {
            var pointX = (float) point.X / ViewBox.Width * (float) TargetWidth;
            var pointY = (float) -point.Y;
            pointY += ViewBox.Height;
            pointY += 2 * ViewBox.Top; //offset
            pointY /= ViewBox.Height;
            pointY *= (float) TargetHeight;

            return new Point2D ((int) pointX, (int) pointY);
        }

        /// <summary>
        /// Converts a length using the longer viewport side, so lengths keep one scale in every
        /// direction. For example, 50 with a 400×200 viewport and TargetSize 1000 gives 125.
        /// </summary>
        public int ToCanvas (double size)
        {
            int maxExtent = Math.Max (ViewBox.Width, ViewBox.Height);

            return (int) (size / maxExtent * TargetSize);
        }

        /// <summary>
        /// Inverse of the length conversion; both directions truncate, so a round trip can come
        /// back one unit smaller.
        /// </summary>
        public int FromCanvas (double size)
        {
            int maxExtent = Math.Max (ViewBox.Width, ViewBox.Height);

            return (int) (size / TargetSize * maxExtent);
        }

		public SKRectI ToCanvas(SKRectI rect)
		{
			return TransformRectangle(rect);
		}

		/// <summary>
		/// Unlike the point conversion, the rectangle is only scaled per axis and not flipped
		/// vertically; Create uses this result to size and offset the canvas.
		/// </summary>
		private SKRectI TransformRectangle (SKRectI rect)
        {
            double rectLeft = (float) rect.Left / ViewBox.Width * TargetWidth;
            double rectTop = (float) rect.Top / ViewBox.Height * TargetHeight;
            double rectRight = (float) rect.Right / ViewBox.Width * TargetWidth;
            double rectBottom = (float) rect.Bottom / ViewBox.Height * TargetHeight;
            return new SKRectI ((int) rectLeft, (int) rectTop, (int) rectRight, (int) rectBottom);
        }
    }
}
