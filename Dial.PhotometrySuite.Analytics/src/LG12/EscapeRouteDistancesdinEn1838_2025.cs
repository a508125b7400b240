/*
 * Estimates emergency-lighting spacings by searching for rectangles of acceptable illuminance. For
 * each height the luminaire sits above the middle of a grid 50 units long and as wide as a
 * calculation width derived from the route width. That grid is filled with illuminance, and min
 * and max sparse tables are built over it. OptimalRectangleFinder then looks for the widest block
 * of fixed height whose cells all reach a minimum and whose max/min ratio stays within a limit.
 * The search runs once with the distribution as given and once with it rotated by -90 degrees
 * about Z, giving the axial and transverse pairs.
 */
using System;
using Dial.PhotometrySuite.Analytics.Public;
using Dial.PhotometrySuite.Core;
using Dial.PhotometrySuite.Core.MathFunctions;
using Dial.PhotometrySuite.Core.Public;

namespace Dial.PhotometrySuite.Analytics.LG12
{


    internal static class EscapeRouteDistancesDinEn1838_2025
    {
        /// <summary>
        /// Returns one result per height, in the same order; an empty array gives an empty result.
        /// </summary>
        internal static EmergencyDistances[] Calculate(IPhotometryData photometryData, double[] lightPointHeights, double eMin, double maxDiversity, double escapeRouteWidth)
        {
            var temp = new EmergencyDistances[lightPointHeights.Length];

            for (var i = 0; i < lightPointHeights.Length; i++)
            {
                temp[i] = Calculate(photometryData, lightPointHeights[i], eMin, maxDiversity, escapeRouteWidth);
            }

            return temp;
        }


        internal static EmergencyDistances Calculate(IPhotometryData photometryData, double lightPointHeight, double eMin, double maxDiversity, double escapeRouteWidth)
        {
            var calculationWidth = GetCalculationWidth(escapeRouteWidth);

            const double xLength = 50.0;
            // The grid covers only the calculation width across the route, with the luminaire
            // centred at yLength/2.
            var yLength = calculationWidth;
            const int resolutionX = 501;
            // yLength is scaled before rounding, so a width of 1.5 gives 16 rows; rows are
            // 0.1 apart when the width is a multiple of 0.1.
            var resolutionY = (int)Math.Round(yLength * 10) + 1;

            var lumPositionCenter = new Vector3D
            {
                X = xLength / 2,
                Y = yLength / 2,
                Z = lightPointHeight
            };

            var c0Direction = new Vector3D(-90, 1, 0);
            var g0Direction = new Vector3D(0, 0, -1);

            var (wallDistDinEn1838_2025, betweenDistDinEn1838_2025) = GetDistances(photometryData, lumPositionCenter, c0Direction, g0Direction,
                xLength, yLength, resolutionX, resolutionY,
                escapeRouteWidth, eMin, maxDiversity);

            // The second pass uses photometry data created from the original, with its
            // distribution rotated by -90 degrees about Z, over the same grid and luminaire
            // position.
            var rotatedPhotometryData = Core.Module.CreatePhotometryData(photometryData);
            rotatedPhotometryData.ChangeLightDistribution.RotateZAxisBy(-90);

            var (wallDistDinEn1838_20252, betweenDistDinEn1838_20252) = GetDistances(rotatedPhotometryData, lumPositionCenter, c0Direction, g0Direction,
                xLength, yLength, resolutionX, resolutionY,
                escapeRouteWidth, eMin, maxDiversity);

            // For this symmetry type the smaller value from the two passes fills both the axial
            // and the transverse slots; for example, wall results of 4.2 and 3.9 give 3.9 twice.
            if (photometryData.Symmetry == LdtSymmetry.SymmetryC0C180PlaneC90C270) {
                var minimumWallDistance = Math.Min(wallDistDinEn1838_2025, wallDistDinEn1838_20252);
                var minimumBetweenDistance = Math.Min(betweenDistDinEn1838_2025, betweenDistDinEn1838_20252);
                return new EmergencyDistances(lightPointHeight, minimumBetweenDistance, minimumWallDistance, minimumWallDistance, minimumBetweenDistance);
            }

            // Otherwise the unrotated pass supplies the second and third constructor arguments,
            // and the rotated pass supplies the last two.
            return new EmergencyDistances(lightPointHeight, betweenDistDinEn1838_2025, wallDistDinEn1838_2025, wallDistDinEn1838_20252, betweenDistDinEn1838_20252);



        }

        /// <summary>
        /// Two searches run with the rectangle height fixed. The stricter one (eMin, maxDiversity)
        /// gives the wall distance as half its width. The looser one (eMin/2, 2*maxDiversity) gives
        /// the spacing between luminaires as its full width. Example: widths of 80 and 120 columns
        /// at a 0.1 spacing give 4.0 and 12.0.
        /// </summary>
        internal static (double wallDist, double betweenLumDist) GetDistances(IPhotometryData photometryData, Vector3D lumPositionCenter, Vector3D c0Direction, Vector3D g0Direction,
            double xLength, double yLength, int resolutionX, int resolutionY, double escapeRouteWidth, double eMin, double maxDiversity)
        {
            var distribution = photometryData.Calculations;

            var intensityFactor = distribution.GetIntensityFactor();
            var leoCoordSys =
                new CoordSys3D(lumPositionCenter, c0Direction, c0Direction % g0Direction, g0Direction);

            var grid = Core.Module.CreateCalculationGrid(xLength, yLength, resolutionX, resolutionY);

            SharedMethods.CreateIlluminanceGrid(grid, leoCoordSys, distribution, intensityFactor);

            // The first table answers minimum queries and the second maximum queries. Both use
            // resolutionX as the row width, so their cells line up with grid.Values.
            var sparseTableA2B = new SparseTable2D(grid.Values, resolutionX, true);
            var sparseTableB2C = new SparseTable2D(grid.Values, resolutionX, false);

            // Rectangle height in rows: the calculation width divided by the column spacing,
            // truncated toward zero.
            var fieldDimensionForCalculation = (int)(GetCalculationWidth(escapeRouteWidth) / grid.DistanceInX);

            var calc1 = OptimalRectangleFinder.FindOptimalRectangleWithGivenHeight(grid.Values, resolutionX, eMin, maxDiversity, sparseTableA2B, sparseTableB2C, fieldDimensionForCalculation);
            var calc2 = OptimalRectangleFinder.FindOptimalRectangleWithGivenHeight(grid.Values, resolutionX, eMin/2, maxDiversity*2, sparseTableA2B, sparseTableB2C, fieldDimensionForCalculation);

            var distWall = Math.Round((calc1.Width * grid.DistanceInX) / 2, 1);
            var distEscapeStations = Math.Round(calc2.Width * grid.DistanceInX, 1);

            return (distWall, distEscapeStations);
        }


        /// <summary>
        /// Widths above 2 lose 1, so 3 gives 2; widths up to 2 are halved, so 1.5 gives 0.75 and 2
        /// gives 1.
        /// </summary>
        internal static double GetCalculationWidth(double escapeRouteWidth)
        {
            return escapeRouteWidth > 2 ? escapeRouteWidth - 1 : escapeRouteWidth / 2;
        }
    }

    /// <summary>
    /// Rectangle result in grid cells: top-left row and column, extent in rows and columns, and
    /// Area as rows times columns. An area of 0 means nothing qualified.
    /// </summary>
    public readonly struct OptimalRectangle
    {
        public OptimalRectangle(int area, int startRow, int startCol, int height, int width)
        {
            Area = area;
            StartRow = startRow;
            StartCol = startCol;
            Height = height;
            Width = width;
        }

        public int Area { get; }
        public int StartRow { get; }
        public int StartCol { get; }
        public int Height { get; }
        public int Width { get; }
    }

    /// <summary>
    /// Searches a row-major grid with resolution columns per row, using constant-time sparse-table
    /// queries for range min and max. The binary searches are exact because enlarging a rectangle
    /// can only lower its minimum and raise its maximum.
    /// </summary>
    public static class OptimalRectangleFinder
    {
        /// <summary>
        /// First binary-searches the tallest run down column startCol that stays at or above the
        /// threshold. It then tries each height from minHeight up to that run and keeps the largest
        /// area; on ties the smaller height wins. A start cell below the threshold gives area 0.
        /// </summary>
        internal static OptimalRectangle FindLargestForStart(
            double[] data,
            int resolution,
            int startRow,
            int startCol,
            double threshold,
            double allowedRatio,
            SparseTable2D minTable,
            SparseTable2D maxTable,
            int minHeight = 1)
        {
            var totalRows = data.Length / resolution;
            var totalCols = resolution;

            var maxAreaRect = 0;
            var bestHeightRect = 0;
            var bestWidthRect = 0;

            // determine the maximum possible height starting from 'startRow'
            var okLowerLimitHeight = minHeight;
            // Caps the height at the rows left below startRow, so queries stay in range.
            var okUpperLimitHeight = totalRows - startRow;
            var maxPossibleHeight = 0;

            while (okLowerLimitHeight <= okUpperLimitHeight)
            {
                var mid = (okLowerLimitHeight + okUpperLimitHeight) / 2;

                if (minTable.Query(startRow, startCol, startRow + mid - 1, startCol) >= threshold)
                {
                    maxPossibleHeight = mid;
                    okLowerLimitHeight = mid + 1; // found correct height, try for a bigger one
                }
                else
                {
                    okUpperLimitHeight = mid - 1;
                }
            }

            for (var currentHeight = minHeight; currentHeight <= maxPossibleHeight; currentHeight++)
            {
                var rect = FindRectangleWithMaximumWidthForGivenHeight(
                    totalCols,
                    startCol,
                    startRow,
                    currentHeight,
                    threshold,
                    allowedRatio,
                    minTable,
                    maxTable);

                if (rect.Area <= maxAreaRect)
                {
                    continue;
                }

                maxAreaRect = rect.Area;
                bestHeightRect = currentHeight;
                bestWidthRect = rect.Width;
            }

            return new OptimalRectangle(
                maxAreaRect,
                startRow,
                startCol,
                bestHeightRect,
                bestWidthRect);
        }


        /// <summary>
        /// The first binary search finds the widest span from startCol whose minimum reaches the
        /// threshold. The second searches only within that span for the widest one whose max/min is
        /// also within allowedRatio. startRow + h - 1 must be a valid row, or Query throws
        /// ArgumentException.
        /// </summary>
        internal static OptimalRectangle FindRectangleWithMaximumWidthForGivenHeight(
            int cols,
            int startCol,
            int startRow,
            int h,
            double threshold,
            double allowedRatio,
            SparseTable2D minTable,
            SparseTable2D maxTable)
        {
            int lo = 1, hi = cols - startCol;
            var maxPossibleWidth = 0;

            while (lo <= hi)
            {
                var mid = (lo + hi) / 2;
                if (minTable.Query(startRow, startCol, startRow + h - 1, startCol + mid - 1) >= threshold)
                {
                    maxPossibleWidth = mid;
                    lo = mid + 1;   // found correct witdh, try for a bigger one
                }
                else
                {
                    hi = mid - 1;
                }
            }

            var maxWidth = 0;
            lo = 1;
            hi = maxPossibleWidth;

            while (lo <= hi)
            {
                var mid = (lo + hi) / 2;
                var currentMinimumValue = minTable.Query(startRow, startCol, startRow + h - 1, startCol + mid - 1);
                var currentMaximumValue = maxTable.Query(startRow, startCol, startRow + h - 1, startCol + mid - 1);

                // A zero minimum is rejected before the division. A ratio equal to allowedRatio
                // passes: min 0.5 and max 20 with a limit of 40 is accepted.
                if (currentMinimumValue < threshold || currentMinimumValue == 0 || currentMaximumValue / currentMinimumValue > allowedRatio)
                {
                    hi = mid - 1;
                    continue;
                }

                maxWidth = mid;
                lo = mid + 1; // found correct width, try for a bigger one
            }

            var maxArea = h * maxWidth;

            return new OptimalRectangle(
                maxArea,
                startRow,
                startCol,
                h,
                maxWidth);
        }


        /// <summary>
        /// Tries every cell as the top-left corner, skipping cells whose raw value is below the
        /// threshold, and keeps the largest area; on ties the first in row-major order wins.
        /// </summary>
        public static OptimalRectangle FindOptimalRectangle(
            double[] data,
            int resolution,
            double threshold,
            double allowedRatio,
            SparseTable2D minTable,
            SparseTable2D maxTable)
        {
            var totalRows = data.Length / resolution;

            var maxArea = 0;

            var bestTop = 0;
            var bestLeft = 0;
            var bestHeight = 0;
            var bestWidth = 0;

            for (var i = 0; i < totalRows; i++)
            {
                for (var j = 0; j < resolution; j++)
                {
                    // skip row if min is already lower than treshold
                    if (minTable.GetValue(i, j) < threshold)
                    {
                        continue;
                    }

                    var rect = FindLargestForStart(
                        data,
                        resolution,
                        i,
                        j,
                        threshold,
                        allowedRatio,
                        minTable,
                        maxTable);

                    if (rect.Area <= maxArea)
                    {
                        continue;
                    }

                    maxArea = rect.Area;
                    bestTop = rect.StartRow;
                    bestLeft = rect.StartCol;
                    bestHeight = rect.Height;
                    bestWidth = rect.Width;
                }
            }

            return new OptimalRectangle(maxArea, bestTop, bestLeft, bestHeight, bestWidth);
        }


        /// <summary>
        /// Start rows stop once the rectangle would pass the last row; with 16 rows and height 15,
        /// only rows 0 and 1 are tried. If no rectangle qualifies the result is all zeros, which
        /// the caller turns into a distance of 0.
        /// </summary>
        public static OptimalRectangle FindOptimalRectangleWithGivenHeight(
            double[] data,
            int resolution,
            double threshold,
            double allowedRatio,
            SparseTable2D minTable,
            SparseTable2D maxTable,
            int height)
        {
            var totalRows = data.Length / resolution;

            var maxArea = 0;

            var bestTop = 0;
            var bestLeft = 0;
            var bestHeight = 0;
            var bestWidth = 0;

            for (var i = 0; i < totalRows; i++)
            {
                if (i + height - 1 >= totalRows)
                {
                    // Exit the loop if the end of the table would have been reached
                    break;
                }

                for (var j = 0; j < resolution; j++)
                {
                    // skip row if min is already lower than treshold
                    if (minTable.GetValue(i, j) < threshold)
                    {
                        continue;
                    }

                    var rect = FindRectangleWithMaximumWidthForGivenHeight(
                        resolution,
                        j,
                        i,
                        height,
                        threshold,
                        allowedRatio,
                        minTable,
                        maxTable);

                    if (rect.Area <= maxArea)
                    {
                        continue;
                    }

                    maxArea = rect.Area;
                    bestTop = rect.StartRow;
                    bestLeft = rect.StartCol;
                    bestHeight = rect.Height;
                    bestWidth = rect.Width;
                }
            }

            return new OptimalRectangle(maxArea, bestTop, bestLeft, bestHeight, bestWidth);
        }
    }
}
