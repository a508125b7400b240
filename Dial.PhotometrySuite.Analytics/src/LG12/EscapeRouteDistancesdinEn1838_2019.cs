/*
 * Estimates emergency-lighting spacings along an escape route for one luminaire at each mounting
 * height. For each height the luminaire is placed above the middle of a 50 by 50 grid, and the
 * grid is filled with illuminance values once. Four walks then start from the point beneath the
 * luminaire: along a row (axial) and along a column (transverse), each once against a wall and
 * once against a neighbouring luminaire. A walk stops at the first step where the centre-line
 * minimum, the half-width minimum or the centre-line diversity fails, and the distance it covered
 * is rounded to one decimal.
 */
using System;
using Dial.PhotometrySuite.Analytics.Public;
using Dial.PhotometrySuite.Core;
using Dial.PhotometrySuite.Core.MathFunctions;
using Dial.PhotometrySuite.Core.Public;

namespace Dial.PhotometrySuite.Analytics.LG12;

internal static class EscapeRouteDistancesDinEn1838_2019
{
    /// <summary>
    /// Returns one result per height, in the same order; an empty height array gives an empty
    /// result.
    /// </summary>
    public static EmergencyDistances[] Calculate(IPhotometryData photometryData, double[] lightPointHeights, double eminCenterLine,  double eminHalfWidth, double maxDiversity, double escapeRouteWidth)
    {
        var temp = new EmergencyDistances[lightPointHeights.Length];

        for (int i = 0; i < lightPointHeights.Length; i++)
        {
            temp[i] = Calculate(photometryData, lightPointHeights[i], eminCenterLine, eminHalfWidth, maxDiversity, escapeRouteWidth);
        }

        return temp;
    }

    internal static EmergencyDistances Calculate(IPhotometryData photometryData, double lightPointHeight, double eminCenterLine, double eminHalfWidth, double maxDiversity, double escapeRouteWidth)
    {
        const double xLength = 50, yLength = 50;
        // 501 points across 50 units; if the grid includes both edges, points are 0.1 apart and
        // one of them lies exactly at 25.
        const int resolution = 501;

        var lumPositionCenter = new Vector3D
        {
            X = xLength / 2,
            Y = yLength / 2,
            Z = lightPointHeight
        };

        var c0Direction = new Vector3D(-90, 1, 0);
        var g0Direction = new Vector3D(0, 0, -1);

        var distribution = photometryData.Calculations;
        var intensityFactor = distribution.GetIntensityFactor();
        var leoCoordSys = new CoordSys3D(lumPositionCenter, c0Direction, c0Direction % g0Direction, g0Direction);
        var grid = Core.Module.CreateCalculationGrid(xLength, yLength, resolution, resolution);

        SharedMethods.CreateIlluminanceGrid(grid, leoCoordSys, distribution, intensityFactor);

        // Needs a grid point exactly equal to the floor spot under the luminaire, because every
        // walk starts its i and j indices there.
        var centralIndex = Array.IndexOf(grid.Points, new Vector3D(lumPositionCenter.X, lumPositionCenter.Y, 0));
        var wallAxialDistance= CalculateAxialWall(centralIndex, grid, resolution, escapeRouteWidth, maxDiversity, eminCenterLine, eminHalfWidth);
        var wallTransverseDistance= CalculateTransverseWall(centralIndex, grid, resolution, escapeRouteWidth, maxDiversity, eminCenterLine, eminHalfWidth);
        var betweenAxialDistance= CalculateAxialAxial(centralIndex, grid, resolution, escapeRouteWidth, maxDiversity, eminCenterLine, eminHalfWidth);
        var betweenTransverseDistance =  CalculateTransverseTransverse(centralIndex, grid, resolution, escapeRouteWidth, maxDiversity, eminCenterLine, eminHalfWidth);

        // The constructor takes the between-luminaires axial value before the two wall values,
        // which is not the order they are calculated in.
        return new EmergencyDistances(lightPointHeight, betweenAxialDistance, wallAxialDistance ,wallTransverseDistance, betweenTransverseDistance);
    }

    /// <summary>
    /// Each step moves i one column right and j one column left. The centre line and the rows half
    /// the route width to either side must stay at their minimums, and the diversity across j..i
    /// must hold. Each step adds one column spacing, so a failure at the centre itself returns 0.
    /// </summary>
    internal static double CalculateAxialWall(int centralIndex, ICalculationGrid calculationGrid, int resolution, double escapeRouteWidth, double maxDiversity, double eminCenterLine, double eminHalfWidth)
    {

        double distance = 0;
        var i = centralIndex;
        var j = centralIndex;

        var halfwidth = escapeRouteWidth / 2;

        while (CheckThresholdToWall(calculationGrid, i, j, resolution, 0, maxDiversity, eminCenterLine) &&
               CheckThresholdToWall(calculationGrid, i, j, resolution, halfwidth, maxDiversity, eminHalfWidth) &&
               CheckMaxDiversityOnCenterLine(calculationGrid, maxDiversity, j, i, 1))
        {
            i += 1;
            j -= 1;
            distance += calculationGrid.DistanceInX;
        }

        return Math.Round(distance, 1);
    }

    /// <summary>
    /// The values at i and j are summed. A point d to the right of one luminaire is the same spot
    /// as d to the left of a second luminaire 2d away, so the sum is the illuminance midway between
    /// luminaires spaced 2d apart. That is why each step adds twice the spacing; 30 steps at 0.1
    /// give 6.0.
    /// </summary>
    internal static double CalculateAxialAxial(int centralIndex, ICalculationGrid calculationGrid, int resolution, double escapeRouteWidth, double maxDiversity, double eminCenterLine, double eminHalfWidth)
    {

        double distance = 0;
        var i = centralIndex;
        var j = centralIndex;

        var halfwidth = escapeRouteWidth / 2;

        while (CheckThresholdBetweenLuminaires(calculationGrid, i, j, resolution, 0, maxDiversity, eminCenterLine) &&
               CheckThresholdBetweenLuminaires(calculationGrid, i, j, resolution, halfwidth, maxDiversity, eminHalfWidth) &&
               CheckMaxDiversityOnCenterLine(calculationGrid, maxDiversity, j, i, 1))
        {
            i += 1;
            j -= 1;
            distance += 2*calculationGrid.DistanceInX;
        }

        return Math.Round(distance, 1);
    }

    /// <summary>
    /// Transverse form: the indices move a whole row (resolution) per step, and the half-width
    /// offsets run along columns (stride 1). Diversity is checked down the column in steps of
    /// resolution.
    /// </summary>
    internal static double CalculateTransverseTransverse(int originIndex, ICalculationGrid calculationGrid, int resolution, double escapeRouteWidth, double maxDiversity, double eminCenterLine, double eminHalfWidth)
    {
        double distance = 0;

        var i = originIndex;
        var j = originIndex;

        var halfwidth = escapeRouteWidth / 2;

            while (CheckThresholdBetweenLuminaires(calculationGrid, i, j, resolution, 0, maxDiversity, eminCenterLine) &&
                   CheckThresholdBetweenLuminaires(calculationGrid, i, j, 1, halfwidth, maxDiversity, eminHalfWidth) &&
                   CheckMaxDiversityOnCenterLine(calculationGrid, maxDiversity, j, i, resolution))
        {
            i += resolution;
            j -= resolution;
            distance += 2*calculationGrid.DistanceInY;
        }

        return Math.Round(distance, 1);
    }

    /// <summary>
    /// Like CalculateTransverseTransverse, but each point is checked on its own and each step adds
    /// one row spacing.
    /// </summary>
    internal static double CalculateTransverseWall(int originIndex, ICalculationGrid calculationGrid, int resolution, double escapeRouteWidth, double maxDiversity, double eminCenterLine, double eminHalfWidth)
    {
        double distance = 0;

        var i = originIndex;
        var j = originIndex;

        var halfwidth = escapeRouteWidth / 2;

        while (CheckThresholdToWall(calculationGrid, i, j, resolution, 0, maxDiversity, eminCenterLine) &&
               CheckThresholdToWall(calculationGrid, i, j, 1, halfwidth, maxDiversity, eminHalfWidth) &&
               CheckMaxDiversityOnCenterLine(calculationGrid, maxDiversity, j, i, resolution))
        {
            i += resolution;
            j -= resolution;
            distance += calculationGrid.DistanceInY;
        }

        return Math.Round(distance, 1);
    }

    /// <summary>
    /// The shifted points to either side of i and j are summed in pairs, and each sum must reach
    /// the threshold; with an offset of 0 both pairs are the same two points.
    /// </summary>
    internal static bool CheckThresholdBetweenLuminaires(ICalculationGrid calculationGrid, int indexPositiveAxis, int indexNegativeAxis, double resolution, double distanceFromCenter, double maxDiversity, double threshold)

    {
        var index = GetIndexOffset(calculationGrid, resolution, distanceFromCenter);

        if (calculationGrid.Values[indexPositiveAxis + index] + calculationGrid.Values[indexNegativeAxis + index] <
            threshold)
        {
            return false;
        }

        return calculationGrid.Values[indexPositiveAxis - index] + calculationGrid.Values[indexNegativeAxis - index] >= threshold;
    }

    /// <summary>
    /// All four shifted points must reach the threshold individually; no values are summed.
    /// </summary>
    internal static bool CheckThresholdToWall(ICalculationGrid calculationGrid, int indexPositiveAxis, int indexNegativeAxis,
        double resolution, double distanceFromCenter, double maxDiversity, double threshold)

    {
        var index = GetIndexOffset(calculationGrid, resolution, distanceFromCenter);

        if (calculationGrid.Values[indexPositiveAxis + index] < threshold ||
            calculationGrid.Values[indexNegativeAxis + index] < threshold)
        {
            return false;
        }

        return calculationGrid.Values[indexPositiveAxis - index] >= threshold && 
               calculationGrid.Values[indexNegativeAxis - index] >= threshold;
    }

    /// <summary>
    /// The offset is the distance converted to grid steps across the route, times the index stride
    /// of one such step (resolution for a row, 1 for a column).
    /// </summary>
    private static int GetIndexOffset(ICalculationGrid calculationGrid, double resolution, double distanceFromCenter)
    {
        // Example: half width 1.0 in a row-wise check (resolution 501) with a row spacing of 0.1
        // gives 10 * 501 = 5010.
        return (int)Math.Round(distanceFromCenter / (resolution == 1 ? calculationGrid.DistanceInX : calculationGrid.DistanceInY)) * (int)resolution;
    }

    /// <summary>
    /// Every caller passes j as positiveIndex and i as negativeIndex, so low ≤ high and the loop
    /// covers the whole stretch walked so far.
    /// </summary>
    internal static bool CheckMaxDiversityOnCenterLine(ICalculationGrid calculationGrid, double maxDiversity, double positiveIndex, double negativeIndex, int step)
    {
        var low = (int)positiveIndex;
        var high = (int)negativeIndex;

        var max = double.MinValue;
        var min = double.MaxValue;

        for (var i = low; i <= high; i += step)
        {
            if (calculationGrid.Values[i] < min)
            {
                min = calculationGrid.Values[i];
            }


            if (calculationGrid.Values[i] > max)
            {
                max = calculationGrid.Values[i];
            }
        }

        // Passes only when max/min is below maxDiversity: min 0.5, max 15 and limit 40 give 0.033
        // > 0.025. A zero minimum gives 0, or NaN when the maximum is also 0, and both fail.
        return min / max > 1 / maxDiversity;
    }
}
