/*
 * Base class for photometry charts: it holds the photometry data and rounds a chart maximum up to
 * a scale value and ring count.
 */
using System;
using Dial.PhotometrySuite.Charts.DataInterface;
using Dial.PhotometrySuite.Charts.Public;
using Dial.PhotometrySuite.Core.Public;
using Dial.PhotometrySuite.Core.MathFunctions;
using static System.Convert;
using static System.Math;

namespace Dial.PhotometrySuite.Charts;

internal abstract class PhotometryChart : Chart, IPhotometryChart
{
    protected PhotometryChart(IPhotometryData data, ISettings settings) : base(data.MsgHandler, settings) => Data = data;

    protected IPhotometryData Data { get; }

    protected int ScaleSystem(double maxIntensity, ref double maxValue)
    {
        var rangeValues = new[]
        {
            10, 12, 12.5, 14, 15, 16, 17.5, 20, 24, 25, 28, 30, 35, 40, 50, 60, 70, 75, 80, 90, 100
        };

        var steps = new[]
        {
            5, 6, 5, 7, 5, 8, 7, 5, 6, 5, 7, 6, 7, 5, 5, 6, 7, 5, 5, 6, 5
        };

        if (maxIntensity.IsZero())
            return 5;

        // Scales the value into [10, 100) and picks the first table entry not below it. For
        // example, 3400 gives exp 2 and value 34, which selects entry 35, so maxValue becomes 3500
        // with 7 steps. A zero input returns 5 and leaves maxValue unchanged.
        var exp = ToInt32(Floor(Log10(maxIntensity) - 1.0));
        var value = maxIntensity / Pow(10.0, exp);

        var i = 0;
        while(i < 21 && rangeValues[i] < value) i++;

        maxValue = rangeValues[i] * Pow(10.0, exp);
        return steps[i];
    }
}
