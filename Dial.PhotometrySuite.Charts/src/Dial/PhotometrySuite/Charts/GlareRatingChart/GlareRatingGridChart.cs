/*
 * Draws a grid of glare rating observers onto the canvas set up by the base chart and frames it
 * with a rotated rectangle. Create prepares the canvas, draws each valid observer through one
 * GlareRatingObserverChart with a common maximum rating, adds the frame polygon and then
 * transforms the canvas into the returned bitmap. Availability and validation both require at
 * least one observer that CanBeDrawn accepts.
 */
using Dial.PhotometrySuite.Charts.DataInterface.GlareRatingChart;
using Dial.PhotometrySuite.Charts.Public;
using Dial.PhotometrySuite.Core.DataInterface;
using Dial.PhotometrySuite.Core.MathFunctions;
using Dial.PhotometrySuite.Gfx.Factory;
using Dial.PhotometrySuite.Gfx.Interface;
using Dial.PhotometrySuite.Gfx.Interface.Base;
using System.Collections.Generic;
using System.Linq;

namespace Dial.PhotometrySuite.Charts.GlareRatingChart
{
    internal class GlareRatingGridChart : GlareRatingChart, IGlareRatingGridChart
    {
        private readonly GlareRatingDimensionsCalculator _dimensionsCalculator = new GlareRatingDimensionsCalculator();

        public GlareRatingGridChart (IGlareRatingGridChartSettings settings) : base (settings)
        {
        }

        private IGlareRatingGridChartSettings GlareRatingGridChartSettings => (IGlareRatingGridChartSettings) Settings;

        /// <summary>
        /// The grid needs at least one observer with valid glare ratings, whose maximum sets the
        /// scale shared by all observers.
        /// </summary>
        public override bool IsAvailable ()
        {
            var available = GlareRatingGridChartSettings.Observers.Any (CanBeDrawn);
            if (!available)
                MsgHandler.SendMessage (this, new ErrorHandling.Public.MessageEventArgs (ErrorHandling.Public.MessageType.Warning, "No observer has valid glare ratings."));
            return available;
        }

        /// <summary>
        /// Runs the same test as IsAvailable, but raises an exception naming the Observers setting
        /// instead of sending a warning.
        /// </summary>
        public override void ValidateAndThrow ()
        {
            if (!GlareRatingGridChartSettings.Observers.Any (CanBeDrawn))
                throw new ErrorHandling.Public.PhotometrySuiteException (nameof (IGlareRatingGridChartSettings.Observers), "No observer has valid glare ratings.");
        }

        public override IBitmapWrapper Create (GfxFormat gfxFormat)
        {
            base.Create (gfxFormat);
            DrawObserverGrid ();

            return new BitmapWrapper (Canvas.Transform ());
        }

        private void DrawObserverGrid ()
        {
            // The highest rating over all valid observers is passed to every observer drawing, so
            // all of them share one scale.
            double maximumGlareRating = GlareRatingGridChartSettings.Observers.Where (o => o.IsValid)
                                                                    .Select (o => o.GlareRatingCalcResult.GlareRatingValues
                                                                                   .Max ()).Max ();
            // A single observer chart instance draws every observer onto this chart's canvas.
            var observerChart = new GlareRatingObserverChart (this, _dimensionsCalculator);
            IEnumerable<IGlareRatingObserverData>
                observersWithValidGlareRatingResults =
                    GlareRatingGridChartSettings.Observers.Where (observer => observer.IsValid);

            foreach (IGlareRatingObserverData observer in observersWithValidGlareRatingResults)
            {
                observerChart.Draw (GlareRatingGridChartSettings, observer, true, maximumGlareRating);
            }

            // The frame is added after the observers, so it follows them in the canvas's children.
            DrawGridFrame ();
        }

        private void DrawGridFrame ()
        {
            int margin_x = GlareRatingGridChartSettings.AdjustOnX
                ? GlareRatingGridChartSettings.Radius + GlareRatingGridChartSettings.PointDistanceX
                : 0;

            int margin_y = GlareRatingGridChartSettings.AdjustOnY
                ? GlareRatingGridChartSettings.Radius + GlareRatingGridChartSettings.PointDistanceY
                : 0;

            var rotateVector = new Vector3D (GlareRatingGridChartSettings.Width / 2.0, GlareRatingGridChartSettings.Height / 2.0,
                                             0);

            int x = margin_x;
            int y = margin_y;
            // x2 works out to Width − margin_x, so the frame is inset equally on both sides. For
            // example, Width 1000, Radius 20 and PointDistanceX 50 with AdjustOnX give x from 70
            // to 930.
            int x2 = GlareRatingGridChartSettings.Width - 2 * margin_x + x;
            int y2 = GlareRatingGridChartSettings.Height - 2 * margin_y + y;

            var corners = new List<Vector3D> { new Vector3D (x, y, 0), new Vector3D (x, y2, 0), new Vector3D (x2, y2, 0), new Vector3D (x2, y, 0) };

            // The corners are rotated in place about the centre of the settings' width and height
            // by the configured rotation; CreatePolygon then converts them to canvas coordinates.
            Matrix4X4.Rotate (rotateVector, Vector3D.ZAxis, GlareRatingGridChartSettings.Rotation, corners);

            // A 3-wide outline with transparent fill, so only the frame border shows.
            IStrokeAndFillStyle darkSeparatorLine = CreateStrokeAndFill (
                                                                         3,
                                                                         GlareRatingGridChartSettings.LineColor,
                                                                         DialColors.Transparent);

            CreatePolygon (corners.Select (pt => new Point2D ((int) pt.X, (int) pt.Y)), darkSeparatorLine);
        }
    }
}
