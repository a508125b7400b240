/*
 * Draws one observer's glare rating diagram through the GlareRatingChart it is given, while the
 * dimensions calculator sizes the text. Draw creates, in order, the optional sector over the
 * directions outside the observed span, the rating class circles, the max and min circles, one
 * radial line per direction whose length grows with the rating above ZeroPointOffset, and
 * optionally a central circle with the rounded maximum. Lines whose rounded rating exceeds
 * CriticalValue are solid up to the critical radius and dashed beyond it. DrawCoordinateSystem
 * separately places degree labels around the Radius circle, and both methods read the observer's
 * Position.
 */
using System;
using System.Linq;
using Dial.PhotometrySuite.Core.DataInterface;
using Dial.PhotometrySuite.Core.MathFunctions;
using static Dial.PhotometrySuite.Core.Module;
using Dial.PhotometrySuite.Charts.DataInterface.GlareRatingChart;
using Dial.PhotometrySuite.Gfx.Interface;

namespace Dial.PhotometrySuite.Charts.GlareRatingChart;

internal class GlareRatingObserverChart
{
    private readonly GlareRatingChart _chart;
    private readonly GlareRatingDimensionsCalculator _glareRatingDimensionsCalculator;

    public GlareRatingObserverChart(GlareRatingChart chart, GlareRatingDimensionsCalculator glareRatingDimensionsCalculator)
    {
        _chart = chart;
        _glareRatingDimensionsCalculator = glareRatingDimensionsCalculator;
    }

    public void Draw(IGlareRatingChartSettings settings, IGlareRatingObserverData observerData, bool drawIndex, double globalMax)
    {
        var centerPos = observerData.Position;

        if (settings.HighlightAngle)
            DrawHighlightAngle(settings, observerData);

        DrawGlareRatingClasses(settings, observerData, drawIndex);

        var maxStyle = _chart.CreateStrokeAndFill(settings.CircleLineWidth, settings.MaxValueColor, DialColors.Transparent);
        var minStyle = _chart.CreateStrokeAndFill(settings.CircleLineWidth, settings.MinValueColor, DialColors.Transparent);
        var lineStyle = _chart.CreateStroke(settings.LineWidth, settings.LineColor);
        var lineStyleMax = _chart.CreateStroke(settings.LineWidthMax, settings.LineColor);
        var criticalLineStyle = _chart.CreateStroke(settings.CriticalLineWidth, settings.CriticalColor);
        // The dash and the gap are each 3 % of the radius, so a Radius of 200 gives 6 units on and
        // 6 off.
        var patternArray = _chart.CreateDashArray(0.03 * settings.Radius, 0.03 * settings.Radius);
        var criticalLineStyleDashed = _chart.CreateStroke(settings.CriticalLineWidth, settings.CriticalColor, patternArray);
        var criticalLineStyleMax = _chart.CreateStroke(settings.LineWidthMax, settings.CriticalColor);
        var criticalLineStyleMaxDashed = _chart.CreateStroke(settings.LineWidthMax, settings.CriticalColor, patternArray);

        if (settings.ShowMax)
            _chart.CreateCircle(centerPos, settings.Radius, maxStyle);

        if (settings.ShowMin)
            _chart.CreateCircle(centerPos, (int) observerData.MinValue * settings.Scale, minStyle);

        // Drawing the data
        var calcResult = observerData.GlareRatingCalcResult;
        // Max throws on an empty sequence, so the observer needs at least one glare rating value.
        var localMax = calcResult.GlareRatingValues.Max();
        // Zip pairs each rating (Item1) with its direction in radians (Item2) and stops at the
        // shorter of the two sequences.
        var valuesList = calcResult.GlareRatingValues.Zip(calcResult.Directions, (first, second) => new Tuple<double, double>(first, second))
            .ToList();
        var criticalZone = valuesList.Max(v => v.Item1);
        var criticalLineLength = settings.CriticalLineLength;
        foreach (var value in valuesList)
        {
            var directionVec = GetDirectionVec(value.Item2 + settings.RefCoordSysZRotation);
            var val = Math.Round(value.Item1, MidpointRounding.AwayFromZero);

            // Ratings at or below ZeroPointOffset draw nothing; the negated comparison also skips
            // NaN.
            if (!(value.Item1 > settings.ZeroPointOffset))
                continue;

            // The comparison uses the rounded value: with CriticalValue 22, a rating of 22.4
            // rounds to 22 and stays normal, while 22.5 rounds to 23 and becomes critical.
            var isCritical = val > observerData.CriticalValue;
            // Only the observer's own maximum gets the thicker line, and only when its rounded
            // value matches the rounded globalMax, so with several observers just those holding
            // the overall peak are emphasised.
            var isLocalMax = value.Item1 > settings.ZeroPointOffset && MathToolBox.ApproxEquals(Math.Round(globalMax, MidpointRounding.AwayFromZero), val, 0.01) &&
                             MathToolBox.ApproxEquals(localMax, value.Item1);

            if (isCritical)
            {
                // The solid part ends at the critical radius; with CriticalValue 22,
                // ZeroPointOffset 10 and Scale 5, that is 60 units from the centre.
                var basisVector = (observerData.CriticalValue - settings.ZeroPointOffset) * settings.Scale * directionVec;
                var basis = new Vector3D(centerPos.X, centerPos.Y, 0) + basisVector;
                var criticalDif = value.Item1 - observerData.CriticalValue;
                // When the largest rating is non-zero, the dashed part is scaled so the largest
                // rating gets exactly CriticalLineLength: with a largest rating of 30, a rating of
                // 24 and a length of 40, it is 32. Otherwise it falls back to the excess over
                // CriticalValue.
                if (!MathToolBox.ApproxZero(criticalZone))
                {
                    criticalDif = (value.Item1 / criticalZone) * criticalLineLength;
                }
                var endpointVectorCriticalZone = basis + criticalDif * directionVec;
                var point = new Point2D((int) endpointVectorCriticalZone.X, (int) endpointVectorCriticalZone.Y);
                Point2D point1 = new Point2D((int)basis.X, (int)basis.Y);
                _chart.CreateLine(centerPos, point1, isLocalMax ? criticalLineStyleMax : criticalLineStyle);
                _chart.CreateLine(point1, point, isLocalMax ? criticalLineStyleMaxDashed : criticalLineStyleDashed);
            }
            else
            {
                // Non-critical lines run straight from the centre; a rating of 18 with offset 10
                // and Scale 5 gives 40 units.
                var endpointVector = new Vector3D(centerPos.X, centerPos.Y, 0) + (value.Item1 - settings.ZeroPointOffset) * settings.Scale * directionVec;
                _chart.CreateLine(centerPos, new Point2D((int)endpointVector.X, (int)endpointVector.Y), isLocalMax ? lineStyleMax : lineStyle);
            }
        }

        if (drawIndex)
            DrawObserverMaxValue(settings, observerData, centerPos, globalMax);
    }

    private static Vector3D GetDirectionVec(double direction)
    {
        var x = Math.Cos(direction);
        var y = Math.Sin(direction);
        var dirVec = new Vector3D(x, y, 0.0);
        Vector3D.Normalize(dirVec);
        return dirVec;
    }

    /// <summary>
    /// The index circle is a quarter of Radius; DrawGlareRatingClasses compares against the same
    /// value to skip class circles it would cover.
    /// </summary>
    private static double GetObserverMaxValCircleRadius(IGlareRatingChartSettings settings) => settings.Radius / 4.0;

    private void DrawObserverMaxValue(IGlareRatingChartSettings settings, IGlareRatingObserverData observerData, Point2D centerPos, double globalMax)
    {
        var localMax = Math.Round(observerData.GlareRatingCalcResult.GlareRatingValues.Max(), MidpointRounding.AwayFromZero);
        // Maxima below ZeroPointOffset print as the fixed text "<10"; a maximum exactly equal to
        // the offset prints as a number but is never highlighted.
        var printMax = localMax < settings.ZeroPointOffset ? "<10" : $"{localMax:0}";
        var maxValString = localMax < settings.ZeroPointOffset ? "<10" : $"{Math.Round(globalMax, MidpointRounding.AwayFromZero):0}";

        // Local and global maxima are compared as printed strings, so 24.6 and 25.2 both become
        // "25" and count as the global maximum.
        var isGlobalMax = settings.HighlightGlobalMax && localMax > settings.ZeroPointOffset && printMax.Equals(maxValString);

        var contourStyle = _chart.CreateStrokeAndFill(settings.CircleLineWidth, settings.LineColor, DialColors.White);
        var contourStyleHighlightAngle = _chart.CreateStrokeAndFill(settings.CircleLineWidth, settings.LineColor, settings.HighlightAngleColor);

        var circleRad = GetObserverMaxValCircleRadius(settings);
        // 2r/√2 is the side of the square inscribed in the index circle, so the text fits inside
        // it; Radius 200 gives r = 50 and a side of about 70.7 before conversion to canvas units.
        var len = _chart.ToCanvas(2 * circleRad / Math.Sqrt(2));
        SkiaSharp.SKSize canvasInnerTextSize = new SkiaSharp.SKSize(len, len);
        var textStyle = new TextStyle
        {
            TextAlignment = TextAlignment.Center,
            VerticalTextAlignment = VerticalTextAlignment.Center,
            FontWeight = (isGlobalMax) ? FontWeight.Bold : FontWeight.Normal,
            FontColor = (isGlobalMax && localMax > observerData.CriticalValue) ? settings.CriticalColor : DialColors.Black,
            Background = DialColors.White
        };

        _glareRatingDimensionsCalculator.OptimizeFontSize(printMax, textStyle, canvasInnerTextSize);

        _chart.CreateCircle(centerPos, (int) circleRad, isGlobalMax ? contourStyleHighlightAngle : contourStyle);
        _chart.CreateText(printMax, centerPos, textStyle);
    }

    private void DrawHighlightAngle(IGlareRatingChartSettings chartData, IGlareRatingObserverData observerData)
    {
        var centerPos = observerData.Position;
        var contourStyleHighlightAngle = _chart.CreateStrokeAndFill(chartData.CircleLineWidth, chartData.HighlightAngleColor, chartData.HighlightAngleColor);

        var calcResult = observerData.GlareRatingCalcResult;
        var minR = calcResult.Directions.Min() + chartData.RefCoordSysZRotation;
        var maxR = calcResult.Directions.Max() + chartData.RefCoordSysZRotation;

        var diff = (maxR - minR) % (2 * Math.PI);
        if (MathToolBox.ApproxEquals(diff, 2 * Math.PI, 0.001) || MathToolBox.ApproxZero(diff, 0.001))
            return; // If it is 360 or 0 degree Return.

        // After this loop, minR lies at least one turn above the smallest direction, so the
        // downward sweep covers the arc from there back to maxR, which is the part of the circle
        // outside the observed span; for directions 0.5 to 2.0 rad, it sweeps from about 6.78 down
        // to 2.0.
        while (minR < maxR)
        {
            minR += 2 * Math.PI;
        }

        var directionPoints = new System.Collections.Generic.List<Point2D>();
        // Points are taken every 0.01 rad on the Radius circle, which gives 479 points in that
        // example.
        for (var dir = minR; dir >= maxR; dir -= 0.01)
        {
            var directionVec = GetDirectionVec(dir);
            var endpointVector = new Vector3D(centerPos.X, centerPos.Y, 0) + chartData.Radius * directionVec;
            directionPoints.Add(new Point2D((int)endpointVector.X, (int)endpointVector.Y));
        }

        // The centre is appended to close the points into a wedge unless maxR is near a full turn
        // and minR is near zero.
        if (!MathToolBox.ApproxEquals(maxR, 2 * Math.PI) || !MathToolBox.ApproxZero(minR))
            directionPoints.Add(centerPos);

        _chart.CreatePolygon(directionPoints.ToArray(), contourStyleHighlightAngle);
    }

    private void DrawGlareRatingClasses(IGlareRatingChartSettings settings, IGlareRatingObserverData observerData, bool drawIndex)
    {
        if (observerData.CriticalValue > 60) // In case of glare rating values of 60 or above, no GlareRatingClass can be reached.
            return;

        var pos = observerData.Position;

        var addValues = new System.Collections.Generic.List<double> {13, 16, 19, 22, 25, 28};
        var radii = addValues.Where(c => c < observerData.CriticalValue).Select(c => (c - settings.ZeroPointOffset) * settings.Scale / 2)
            .ToArray(); // Divided by two, cause the distances are measured from the middle of the observer symbol and not from the outside of it.

        // Draw the rest (if any)
        if (radii.Any())
        {
            // The text box side is the smallest gap, taken both between Radius and the first half
            // radius and between consecutive half radii, each converted to canvas units; with
            // offset 10, Scale 10 and classes 13, 16, 19, the half radii are 15, 30, 45, so the
            // gap is 15.
            double minR = _chart.ToCanvas(settings.Radius - radii[0]);
            for (var i = 0; i < radii.Length - 1; i++)
            {
                minR = Math.Min((double) _chart.ToCanvas(Math.Abs(radii[i + 1] - radii[i])), minR);
            }

            var textStyle = new TextStyle
            {
                TextAlignment = TextAlignment.Center,
                VerticalTextAlignment = VerticalTextAlignment.Center
            };

            SkiaSharp.SKSize canvasInnerTextSize = new SkiaSharp.SKSize((float) minR, (float) minR);
            
            var fontSizeReferenceString = $"{28:F0}";
            var maxTextSize = _glareRatingDimensionsCalculator.OptimizeFontSize(fontSizeReferenceString, textStyle, canvasInnerTextSize);

            foreach (var gre in addValues.Where(c => c < observerData.CriticalValue))
            {
                var circleRad = (gre - settings.ZeroPointOffset) * settings.Scale;
                // A class circle inside the index circle is skipped together with its label: with
                // Radius 200 the index circle has radius 50, so class 13 at 30 units (offset 10,
                // Scale 10) is dropped when drawIndex is set.
                var overlapping = drawIndex && (GetObserverMaxValCircleRadius(settings) >= circleRad);
                if (!overlapping)
                {
                    var drawnTextPos = new Point2D(pos.X, (int)(pos.Y - circleRad - maxTextSize.Height * 2));
                    var contourStyle 
                        = _chart.CreateStrokeAndFill(settings.CircleLineWidth, settings.LimitCircleColor, DialColors.Transparent);
                    _chart.CreateCircle(pos, (int) circleRad, contourStyle);
                    
                    _chart.CreateText($"{gre:F0}", drawnTextPos, textStyle);
                }
            }
        }
    }

    public void DrawCoordinateSystem(IGlareRatingChartSettings settings, IGlareRatingObserverData observerData)
    {
        var pos = observerData.Position;
        var calcResult = observerData.GlareRatingCalcResult;

        //Build Reference Value
        var fontSizeReferenceString = $"{666.0:F0}";

        var mem = _chart.ToCanvas(settings.Radius / 10.0);

        SkiaSharp.SKSize verySmallTextSize = new SkiaSharp.SKSize(mem, mem);

        var textStyle = new TextStyle
        {
            FontColor = DialColors.Black, 
            Background = DialColors.White,
            TextAlignment = TextAlignment.Center,
        };

        _glareRatingDimensionsCalculator.OptimizeFontSize(fontSizeReferenceString, textStyle, verySmallTextSize);

        var directions = new System.Collections.Generic.List<double>();

        // Despite the names, max holds the smallest direction and min the largest; both are
        // labelled at the end, independent of the fixed grid.
        var max = calcResult.Directions.Min();
        var min = calcResult.Directions.Max();

        var minAngle = MathToolBox.RadianToDegree(max);
        var maxAngle = MathToolBox.RadianToDegree(min);

        // 0° and the 30° grid marks are left out when within 15° of either extreme: for extremes
        // of 40° and 200°, 30° and 210° are dropped while 60° and 180° stay.
        if (!MathToolBox.ApproxEquals(0, minAngle, 15) && !MathToolBox.ApproxEquals(0, maxAngle, 15) && !MathToolBox.ApproxEquals(360, minAngle, 15) && !MathToolBox.ApproxEquals(360, maxAngle, 15))
            directions.Add(0);

        for (var i = 30; i < 360; i += 30)
            if (!MathToolBox.ApproxEquals(i, minAngle, 15) && !MathToolBox.ApproxEquals(i, maxAngle, 15))
                directions.Add(MathToolBox.DegreeToRadian(i));

        directions.Add(max);
        directions.Add(min);

        foreach (var dir in directions)
        {
            DrawAngle(settings, dir, pos, textStyle);
        }
    }

    private void DrawAngle(IGlareRatingChartSettings settings, double angle, Point2D centerPos, TextStyle textStyle)
    {
        // The label text shows the unrotated angle, while its position adds BuildingRotation and
        // RefCoordSysZRotation.
        var dll = settings.BuildingRotation + settings.RefCoordSysZRotation;

        var b = (angle + dll) % (Math.PI * 2);
        var printAngle = MathToolBox.RadianToDegree(angle % (Math.PI * 2));
        if (MathToolBox.ApproxEquals(printAngle, 360, 0.00001))
            printAngle = 0;

        var str = printAngle.ToString("F0", System.Globalization.CultureInfo.InvariantCulture) + "°";

        var textsize = _glareRatingDimensionsCalculator.MeasureText(str, textStyle);

        var inserPoint = CalculateTextInsertPoint(b, settings.Radius, centerPos, textsize);
        _chart.CreateText(str, new Point2D((int)inserPoint.X, (int)inserPoint.Y), textStyle);
    }

    private Vector3D CalculateTextInsertPoint(double directionRad, double circleRadius, Point2D centerPos, SkiaSharp.SKSize textSize)
    {
        // Calculate position
        var textWidth = _chart.FromCanvas(textSize.Width);
        var textHeight = _chart.FromCanvas(textSize.Height);
        // The label is placed on an ellipse whose semi-axes are Radius plus the text width and
        // Radius plus the text height, so wide labels at the sides and tall ones at the top keep
        // clear of the circle.
        var a = circleRadius + textWidth * 1;
        var b = circleRadius + textHeight * 1;
        var y = Math.Tan(directionRad);
        // Intersecting the ray y = x·tan θ with that ellipse gives x = ab/√(b² + a²tan²θ); with
        // Radius 100 and text of 20 by 10, θ = 0 gives (120, 0) and θ near π/2 gives about (0,
        // 110).
        var d = Math.Sqrt(Math.Pow(b, 2) + Math.Pow(a, 2) * Math.Pow(y, 2));
        var x = a * b / d;
        var y2 = a * b * y / d;

        // Invert the points if in the 2nd or 3rd quadrant
        if (directionRad is > Math.PI / 2 and <= 4.7123889803846897)
        {
            x = -x;
            y2 = -y2;
        }

        return new Vector3D(centerPos.X + x, centerPos.Y + y2, 0);
    }
}
