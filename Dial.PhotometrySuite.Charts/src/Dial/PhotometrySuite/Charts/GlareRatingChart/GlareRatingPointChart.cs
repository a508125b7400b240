/*
 * Draws a glare rating chart for a single observer placed at the chart centre. IsAvailable reports
 * a warning, and ValidateAndThrow throws, when CanBeDrawn rejects the observer. Create runs the
 * base setup, positions the observer and, only if it is valid, draws the angle labels and then the
 * observer before returning the transformed canvas as a bitmap.
 */
using Dial.PhotometrySuite.Charts.DataInterface.GlareRatingChart;
using Dial.PhotometrySuite.Charts.Public;
using Dial.PhotometrySuite.Gfx.Factory;
using Dial.PhotometrySuite.Gfx.Interface;
using Dial.PhotometrySuite.Gfx.Interface.Base;
using System.Linq;

namespace Dial.PhotometrySuite.Charts.GlareRatingChart;

internal class GlareRatingPointChart : GlareRatingChart, IGlareRatingPointChart
{
    private readonly GlareRatingDimensionsCalculator _dimensionsCalculator = new GlareRatingDimensionsCalculator();

    public GlareRatingPointChart(IGlareRatingPointChartSettings settings) : base(settings)
    {
    }

    private IGlareRatingPointChartSettings GlareRatingPointChartSettings => (IGlareRatingPointChartSettings) Settings;

    /// <summary>
    /// Without a valid observer the chart is only the empty canvas.
    /// </summary>
    public override bool IsAvailable()
    {
        var available = CanBeDrawn(GlareRatingPointChartSettings.Observer);
        if (!available)
            MsgHandler.SendMessage(this, new ErrorHandling.Public.MessageEventArgs(ErrorHandling.Public.MessageType.Warning, "The observer has no valid glare ratings."));
        return available;
    }

    public override void ValidateAndThrow()
    {
        if (!CanBeDrawn(GlareRatingPointChartSettings.Observer))
            throw new ErrorHandling.Public.PhotometrySuiteException(nameof(IGlareRatingPointChartSettings.Observer), "The observer has no valid glare ratings.");
    }

    public override IBitmapWrapper Create(GfxFormat gfxFormat)
    {
        base.Create(gfxFormat);
        // Position is written into the observer object because the observer chart reads the centre
        // from it.
        GlareRatingPointChartSettings.Observer.Position = GlareRatingPointChartSettings.Center;

        if (GlareRatingPointChartSettings.Observer.IsValid)
        {
            var observerChart = new GlareRatingObserverChart(this, _dimensionsCalculator);
            DrawAngles(observerChart);
            DrawObserver(observerChart);
        }
        return new BitmapWrapper(Canvas.Transform());
    }

    private void DrawAngles(GlareRatingObserverChart observerChart)
    {
        observerChart.DrawCoordinateSystem(GlareRatingPointChartSettings, GlareRatingPointChartSettings.Observer);
    }

    private void DrawObserver(GlareRatingObserverChart observerChart)
    {
        // The observer's own maximum is passed as globalMax, so with a single observer its peak
        // direction counts as the global maximum; Max throws if it has no ratings.
        observerChart.Draw(GlareRatingPointChartSettings, GlareRatingPointChartSettings.Observer, true,
            GlareRatingPointChartSettings.Observer.GlareRatingCalcResult.GlareRatingValues.Max());
    }
}
