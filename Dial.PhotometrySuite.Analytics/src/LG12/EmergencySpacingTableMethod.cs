/*
 * Finds the largest luminaire spacings that keep floor illuminance above configured minimums, for
 * escape routes and anti-panic areas, from one or more photometry data sets. Each distance
 * calculation first sets the shared _isEscapeRoute flag. It then calls CheckLeosForSubdividing,
 * which decides for each data set whether a long luminaire is modelled as several point segments
 * at that height; the later illuminance calls depend on that choice. CalculateDistance grows a
 * spacing in shrinking steps while CheckDistance samples floor points between a left and a right
 * luminaire, where a negative C angle stands for a wall, and sums inverse-square contributions of
 * every data set. The alternative anti-panic method instead fills four grids lit from the corners
 * of a rectangle and bisects the rectangle size until a passing and a failing size lie within 0.1
 * m.
 */
namespace Dial.PhotometrySuite.Analytics.LG12
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Dial.PhotometrySuite.Analytics.Public;
    using Dial.PhotometrySuite.Core;
    using Dial.PhotometrySuite.Core.MathFunctions;
    using Dial.PhotometrySuite.Core.Public;

    internal partial class EmergencySpacingTableMethod : IEmergencySpacingTableMethod
    {
        /// <summary>
        /// Read by CheckDistance, where true also tests the quarter-width line. CalculateEntry and
        /// the two-argument CalculateDistance set it to true and CalculateAntiPanicDistances sets
        /// it to false, so it is shared by every call on this instance and must be set before each
        /// search.
        /// </summary>
        private bool _isEscapeRoute;
        /// <summary>
        /// One entry per added data set. CheckLeosForSubdividing writes each entry's subdivision
        /// fields back by index before distances are computed, and every illuminance evaluation
        /// sums over all entries.
        /// </summary>
        private readonly List<PhotometryDataInfo> _photometryDataInfos = new List<PhotometryDataInfo>();

        public EmergencySpacingTableMethod(SpacingTableInputParams inputParams)
        {
            _isEscapeRoute = false;
            this.InputParams = inputParams;
        }

        public EmergencySpacingTableMethod(SpacingTableInputParams inputParams, IPhotometryData photometryData)
            : this(inputParams)
        {
            this.AddPhotometryData(photometryData);
        }

        public EmergencySpacingTableMethod(SpacingTableInputParams inputParams, IList<IPhotometryData> photometryDataList)
            : this(inputParams)
        {
            this.AddPhotometryData(photometryDataList);
        }

        public SpacingTableInputParams InputParams { get; }

        public void AddPhotometryData(IPhotometryData photometryData)
        {
            // A null data set is ignored here, so this overload never adds an entry for null.
            if (photometryData != null)
            {
                this._photometryDataInfos.Add(new PhotometryDataInfo(photometryData));
            }
        }

        public void AddPhotometryData(IList<IPhotometryData> photometryDataList)
        {
            // Unlike the single overload there is no null check; a null list throws when
            // enumerated.
            foreach (var photometryData in photometryDataList)
            {
                this._photometryDataInfos.Add(new PhotometryDataInfo(photometryData));
            }
        }
    }

    #region Emergency calculation method

    internal partial class EmergencySpacingTableMethod
    {
        /// <param name="lightPointHeight">Height of the light points (luminaires/LEOs) in meter</param>
        public SpacingTableEntry CalculateEntry(double lightPointHeight)
        {
            var entry = new SpacingTableEntry();
            // Escape-route mode makes CheckDistance also test the quarter-width line against
            // EMinHalfWidth.
            _isEscapeRoute = true;
            // Subdivision depends on lightPointHeight, so it is recomputed for this height before
            // any distance search.
            this.CheckLeosForSubdividing(lightPointHeight);
            // Axial pair: the left luminaire is read at C 90, the right one at C 270, a gap of
            // exactly 180, so only the half span is sampled.
            entry.DistanceAxialAxial = this.CalculateDistance(lightPointHeight, 90, 270);
            // A right angle of -1 means a wall, so only the left luminaire contributes and
            // CheckDistance samples the whole span up to the wall.
            entry.DistanceAxialWall = this.CalculateDistance(lightPointHeight, 90, -1);

            // Left at C 0, right at C 270: the gap of 270 exceeds 180, so CheckDistance samples
            // the whole span rather than half of it.
            entry.DistanceTransverseAxial = this.CalculateDistance(lightPointHeight, 0, 270);
            // Transverse pair at C 0 and C 180, a gap of exactly 180, so only the half span from
            // the left luminaire to the midpoint is sampled.
            entry.DistanceTransverseTransverse = this.CalculateDistance(lightPointHeight, 0, 180);
            entry.DistanceWallTransverse = this.CalculateDistance(lightPointHeight, 0, -1);

            return entry;
        }

        public SpacingEscapeRoute CalculateDistance(double lightPointHeight, double cAngleInDeg)
        {
            _isEscapeRoute = true;
            var distances = new SpacingEscapeRoute();
            this.CheckLeosForSubdividing(lightPointHeight);

            // Calculate distance wall - luminaire
            var cAngle = this.NormalizeAngle(cAngleInDeg + 180);
            // The wall is checked with the opposite C plane: for cAngleInDeg 90 this uses C 270,
            // and the pair below uses 90 on the left and 270 on the right.
            distances.DistanceWallToLuminaire = this.CalculateDistance(lightPointHeight, cAngle, -1);

            // Calculate distance luminaire - luminaire
            distances.DistanceLuminaireToLuminaire = this.CalculateDistance(lightPointHeight, cAngleInDeg, cAngle);

            return distances;
        }

        /// <param name="lightPointHeight">Height of the light points (LEOs/Luminaires) in meter</param>
        /// <param name="cAngleInDeg">Defines the transverse or axial direction</param>
        public SpacingAntiPanic CalculateAntiPanicDistances(double lightPointHeight, double cAngleInDeg)
        {
            // Anti-panic mode: CheckDistance tests only the centre line against EMinCenterLine and
            // the diversity limit.
            _isEscapeRoute = false;

            var distances = new SpacingAntiPanic();
            // Check if LEOs must be subdivided before working due to the change of the LEO's orientation (see CalculateDistance())
            this.CheckLeosForSubdividing(lightPointHeight);
            // Diagonal plane at cAngleInDeg + 135 toward a wall (-1) gives distanceLeoLeoL.
            var cAngleLeoLeft = this.NormalizeAngle(cAngleInDeg + 135);
            double cAngleLeoRight = -1;
            var distanceLeoLeoL = this.CalculateDistance(lightPointHeight, cAngleLeoLeft, cAngleLeoRight);

            cAngleLeoLeft = this.NormalizeAngle(cAngleInDeg + 180);
            cAngleLeoRight = -1;
            var distanceLeoLeoT = this.CalculateDistance(lightPointHeight, cAngleLeoLeft, cAngleLeoRight);

            cAngleLeoLeft = this.NormalizeAngle(cAngleInDeg + 90);
            cAngleLeoRight = -1;
            var distanceLeoLeoTransverseAxial = this.CalculateDistance(lightPointHeight, cAngleLeoLeft, cAngleLeoRight);

            // Math.Sin(0.785398) is about 0.7071. Example: L = 4 and T = 3 give 2.83 < 3, so both
            // border distances become 2.83; otherwise T and the transverse-axial wall distance are
            // used.
            var neededSpace = Math.Sin(0.785398) * distanceLeoLeoL;
            if (neededSpace < distanceLeoLeoT)
            {
                distances.DistanceBorderTransverse = neededSpace;
                distances.DistanceBorderAxial = neededSpace;
            }
            else
            {
                distances.DistanceBorderTransverse = distanceLeoLeoT;
                distances.DistanceBorderAxial = distanceLeoLeoTransverseAxial;
            }

            // Pair along cAngleInDeg: the left luminaire in that plane, the right one in the
            // opposite plane.
            cAngleLeoRight = this.NormalizeAngle(cAngleInDeg + 180);
            var distanceLeoLeoH = this.CalculateDistance(lightPointHeight, cAngleInDeg, cAngleLeoRight);

            // Diagonal pair at cAngleInDeg + 45 and + 135, a gap of 90, so only the half span is
            // sampled.
            cAngleLeoLeft = this.NormalizeAngle(cAngleInDeg + 45);
            cAngleLeoRight = this.NormalizeAngle(cAngleInDeg + 135);
            var distanceLeoLeoL1 = this.CalculateDistance(lightPointHeight, cAngleLeoLeft, cAngleLeoRight);

            neededSpace = Math.Sin(0.785398) * distanceLeoLeoL1;
            // The transverse spacing is the smaller of about 0.7071 times the diagonal pair
            // distance and the straight pair distance.
            distances.DistanceTransverseTransverse = neededSpace < distanceLeoLeoH ? neededSpace : distanceLeoLeoH;

            // Pair at + 90 and + 270, a gap of 180, sampled over the half span.
            cAngleLeoLeft = this.NormalizeAngle(cAngleInDeg + 90);
            cAngleLeoRight = this.NormalizeAngle(cAngleInDeg + 270);
            var distanceLeoLeoV = this.CalculateDistance(lightPointHeight, cAngleLeoLeft, cAngleLeoRight);

            cAngleLeoLeft = this.NormalizeAngle(cAngleInDeg + 225);
            cAngleLeoRight = this.NormalizeAngle(cAngleInDeg + 135);
            // Left + 225 and right + 135 give a negative gap, so CheckDistance again samples only
            // the half span.
            var distanceLeoLeoL2 = this.CalculateDistance(lightPointHeight, cAngleLeoLeft, cAngleLeoRight);
            neededSpace = Math.Sin(0.785398) * distanceLeoLeoL2;
            // Same rule as the transverse case: the smaller of the scaled diagonal distance and
            // the straight pair distance.
            distances.DistanceAxialAxial = neededSpace < distanceLeoLeoV ? neededSpace : distanceLeoLeoV;

            return distances;
        }

        /// <summary>
        /// Keeps the anti-panic distances at C 0 and replaces only the axial-axial and
        /// transverse-transverse values by a grid search that uses the first data set.
        /// </summary>
        public SpacingAntiPanic CalculateAntiPanicDistancesAlternativeLuminaireLuminaireDistances(double lightPointHeight)
        {
            // Luminaire - Wall distances
            var result = this.CalculateAntiPanicDistances(lightPointHeight, 0);
            var foundDistances = false;
            var isInitiallyIterated = true;
            double[] aboveTarget = null;
            double[] belowTarget = null;
            // stepX and stepY hold the side lengths of the calculation area in metres, not point
            // spacings; the search starts with 50 m and 500 points per side.
            double stepX = 50; // 50m
            double stepY = 50; // 50m
            int xCount = 500;
            int yCount = 500;

            // Only the first data set is used here; First throws InvalidOperationException if none
            // was added.
            var photometryData = _photometryDataInfos.First().PhotometryData;
            var lightDistribution = photometryData.Calculations;
            var intensityFactor = lightDistribution.GetIntensityFactor();
            // Each pass rebuilds four grids of the current size; the loop ends only when
            // SuccessiveApproximation reports a passing and a failing size within 0.1 m of each
            // other.
            while (!foundDistances)
            {
                var coordinateSystems = this.SetupCoordinateSystems(xCount, yCount, stepX, stepY, lightPointHeight);
                var calculationGrids = this.SetupCalculationGrids(xCount, yCount, stepX, stepY);

                // Call for first point in order to allow possible subdivision before Parallel.Invoke().
                // Avoids race condition caused parallel invokation of Calculation methods that change the subdivision.
                this.CreateIlluminanceGrid(calculationGrids[0], coordinateSystems[0], lightDistribution, intensityFactor);

                // The four grids are separate deep copies, so each task writes only its own Values
                // array.
                Parallel.Invoke(
                    () => this.CreateIlluminanceGrid(calculationGrids[0], coordinateSystems[0], lightDistribution,
                        intensityFactor),
                    () => this.CreateIlluminanceGrid(calculationGrids[1], coordinateSystems[1], lightDistribution,
                        intensityFactor),
                    () => this.CreateIlluminanceGrid(calculationGrids[2], coordinateSystems[2], lightDistribution,
                        intensityFactor),
                    () => this.CreateIlluminanceGrid(calculationGrids[3], coordinateSystems[3], lightDistribution,
                        intensityFactor));

                // The first pass only shrinks the area to twice the above-threshold extent of the
                // first row and column and keeps 500 points per side; later passes bisect.
                if (isInitiallyIterated)
                {
                    this.CalculationBoundryIsWithinThreshold(calculationGrids, xCount, yCount, ref stepX, ref stepY);
                    isInitiallyIterated = false;
                }
                else
                {
                    var allValuesAboveThreshold = this.IsEachValueAboveThreshold(calculationGrids);
                    foundDistances =
                        this.SuccessiveApproximation(allValuesAboveThreshold, ref aboveTarget, ref belowTarget,
                            ref stepX, ref stepY);

                    // Point counts follow the new lengths at about ten per metre, e.g. a length of
                    // 18 gives 180 points.
                    xCount = stepX.ToInt() * 10;
                    yCount = stepY.ToInt() * 10;
                }
            }

            // Two percent of the larger passing length is subtracted from both, then rounded to
            // 0.1 m. Example: belowTarget {12.4, 8.0} gives 0.248, so transverse 12.152 becomes
            // 12.2 and axial 7.752 becomes 7.8. belowTarget is set here because the loop only ends
            // after a passing size was recorded.
            var addDistance = belowTarget[0] > belowTarget[1] ? belowTarget[0] * 0.02 : belowTarget[1] * 0.02;
            result.DistanceAxialAxial = Math.Round(belowTarget[1] - addDistance, 1, MidpointRounding.AwayFromZero);
            result.DistanceTransverseTransverse =
                Math.Round(belowTarget[0] - addDistance, 1, MidpointRounding.AwayFromZero);
            return result;
        }

        internal CoordSys3D[] SetupCoordinateSystems(
            int xCount,
            int yCount,
            double xLength,
            double yLength,
            double lightPointHeight)
        {
            // xCount / xLength is points per metre, so 2.0 / stepX is two point spacings. Example:
            // 500 points over 50 m give 10 per metre, so corners sit at X 0.2 and 49.8 and at Y
            // 0.2 and 49.9.
            var stepX = xCount / xLength;
            var stepY = yCount / yLength;

            var x = new Vector3D(-90, 1, 0);
            var z = new Vector3D(0, 0, -1);

            // Left lower corner
            var bottomLeft = Vector3D.Zero;
            bottomLeft.X = 2.0 / stepX;
            bottomLeft.Y = 2.0 / stepY;
            bottomLeft.Z = lightPointHeight;
            // All four systems share the same axes with Z pointing down; only their origins
            // differ.
            var coordSysBottomLeft = new CoordSys3D(bottomLeft, x, x % z, z);

            // Right lower corner
            var bottomRight = Vector3D.Zero;
            bottomRight.X = xLength - 2.0 / stepX;
            bottomRight.Y = 2.0 / stepY;
            bottomRight.Z = lightPointHeight;
            var coordSysBottomRight = new CoordSys3D(bottomRight, x, x % z, z);

            // Left upper corner
            var topLeft = Vector3D.Zero;
            topLeft.X = 2.0 / stepX;
            topLeft.Y = yLength - 1.0 / stepY;
            topLeft.Z = lightPointHeight;
            var coordSysTopLeft = new CoordSys3D(topLeft, x, x % z, z);

            // Right upper corner
            var topRight = Vector3D.Zero;
            topRight.X = xLength - 2.0 / stepX;
            topRight.Y = yLength - 1.0 / stepY;
            topRight.Z = lightPointHeight;
            var coordSysTopRight = new CoordSys3D(topRight, x, x % z, z);

            // The order bottom-left, bottom-right, top-left, top-right pairs index i with
            // calculation grid i in the caller.
            return new[] { coordSysBottomLeft, coordSysBottomRight, coordSysTopLeft, coordSysTopRight };
        }

        internal ICalculationGrid[] SetupCalculationGrids(int xCount, int yCount, double xLength, double yLength)
        {
            // One grid plus three deep copies gives four grids with the same layout and points but
            // separate Values arrays.
            var grid = Module.CreateCalculationGrid(xLength, yLength, xCount, yCount);
            var gridBottomLeft = grid.DeepCopy();
            var gridBottomRight = grid.DeepCopy();
            var gridTopLeft = grid.DeepCopy();

            return new[] { grid, gridBottomLeft, gridBottomRight, gridTopLeft };
        }

        // Checks if each value's sum is above defined threshold
        internal bool IsEachValueAboveThreshold(ICalculationGrid[] calculationGrids)
        {
            // The grids share their layout, so the same index is the same floor point and the four
            // corner contributions can be summed. An empty grid returns true.
            for (var i = 0; i < calculationGrids[0].Values.Length; i++)
            {
                // Get value of all four grids at the index
                var sum = calculationGrids[0].Values[i]
                          + calculationGrids[1].Values[i]
                          + calculationGrids[2].Values[i]
                          + calculationGrids[3].Values[i];
                if (sum < this.InputParams.EMinCenterLine)
                {
                    // At least one value is not above threshold, thus abort
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// In the first iteration, the area containing every value, that is above the threshold will be used.
        /// Without that approach, in some cases iterating takes too long, because point count is asymmetric.
        /// Example: Threshold is 2 lx, illuminance at center line is 1.9 lx; if X/Y-ratio is 1/2.5,
        ///  then iterating longest axis (Y) down to 0.1m takes longer (in less efficient implementations) than iterating the shorter one.
        /// </summary>
        internal void CalculationBoundryIsWithinThreshold(
            ICalculationGrid[] calculationGrids, int xCount, int yCount, ref double xLength, ref double yLength)
        {
            // Results return through xLength and yLength: each becomes the number of passing
            // points in the first row or column times the point spacing, rounded to 0.1 m and
            // doubled. Example: 37 points at 0.1 m give 7.4 m. xCount and yCount are not changed.
            var sums = new List<double>();
            // Point spacing is read from the first grid, which all four share.
            var stepX = calculationGrids.First().DistanceInX;
            var stepY = calculationGrids.First().DistanceInY;
            var listX = new List<double>();
            var listY = new List<double>();

            // fill sums with values
            for (var i = 0; i < calculationGrids[0].Values.Length; i++)
            {
                var sum = calculationGrids[0].Values[i]
                          + calculationGrids[1].Values[i]
                          + calculationGrids[2].Values[i]
                          + calculationGrids[3].Values[i];
                sums.Add(sum);
            }

            // get above threshold values for x direction 
            for (var i = 0; i < xCount; i++)
            {
                // Only indices 0 to xCount - 1, the first row, are scanned, and passing points are
                // counted whether or not they are contiguous.
                if (sums[i] >= this.InputParams.EMinCenterLine)
                {
                    listX.Add(sums[i]);
                }
            }

            // get above threshold values for y direction
            for (var i = 0; i < sums.Count; i += xCount)
            {
                // Stepping by xCount visits the first point of each row, i.e. the first column.
                if (sums[i] >= this.InputParams.EMinCenterLine)
                {
                    listY.Add(sums[i]);
                }
            }

            // calculate remaining distance to start successive approximation
            // example - 2.1000000000999997/0.1 -> 21.000000000999997 -> 21 -> 2.1
            // example2 - 2.0/0.1 -> 20.0 -> 20 -> 2.0
            xLength = Math.Round(listX.Count * stepX, 1, MidpointRounding.AwayFromZero) * 2;
            yLength = Math.Round(listY.Count * stepY, 1, MidpointRounding.AwayFromZero) * 2;
        }

        // wiki algorithm: Bisection Method
        internal bool SuccessiveApproximation(
            bool allValuesAboveThreshold,
            ref double[] aboveTarget,
            ref double[] belowTarget,
            ref double xLength,
            ref double yLength)
        {
            // A failing size becomes the upper bound. The size is halved while no passing size is
            // known; otherwise it moves to the midpoint of both bounds, rounded to 0.1 m. Example:
            // 24/16 failing first gives 12/8.
            if (!allValuesAboveThreshold)
            {
                aboveTarget = new[] { xLength, yLength };
                if (belowTarget == null)
                {
                    // lineSegment from aboveTarget to target does not exist, create one
                    xLength = xLength / 2;
                    yLength = yLength / 2;
                }
                else
                {
                    xLength = Math.Round(aboveTarget[0] - ((aboveTarget[0] - belowTarget[0]) / 2), 1,
                        MidpointRounding.AwayFromZero);
                    yLength = Math.Round(aboveTarget[1] - ((aboveTarget[1] - belowTarget[1]) / 2), 1,
                        MidpointRounding.AwayFromZero);
                }
            }
            else
            {
                // A passing size becomes the lower bound. Without an upper bound, twice this size
                // is assumed and the lengths stay, so the next pass repeats this size and then
                // moves to the midpoint. Example: 12/8 passing under 24/16 gives 18/12.
                belowTarget = new[] { xLength, yLength };

                if (aboveTarget == null)
                {
                    aboveTarget = new[] { 2 * xLength, 2 * yLength };
                }
                else
                {
                    xLength = Math.Round(aboveTarget[0] - ((aboveTarget[0] - xLength) / 2), 1,
                        MidpointRounding.AwayFromZero);
                    yLength = Math.Round(aboveTarget[1] - ((aboveTarget[1] - yLength) / 2), 1,
                        MidpointRounding.AwayFromZero);
                }
            }

            // lineSegment between a target grid above threshold and one below threshold does not exist.
            if (belowTarget == null)
            {
                return false;
            }

            // Rounding to one decimal makes a gap such as 0.10000000001 count as 0.1.
            var distanceInX = Math.Round(aboveTarget[0] - belowTarget[0], 1);
            var distanceInY = Math.Round(aboveTarget[1] - belowTarget[1], 1);

            // Quit while a GridsLineSegment below threshold, and a GridsLineSegment above threshold can be found, that has at maximum a lineSegment of 0.1m in each direction.
            return distanceInX <= 0.1 && distanceInY <= 0.1;
        }

        /// <summary>
        /// Searches upward from 1 m in steps of 1, 0.1 and 0.01 m and returns the last passing
        /// distance. Example: 1 and 2 pass and 3 fails, then 2.1 to 2.4 pass and 2.5 fails, then
        /// 2.41 and 2.42 pass and 2.43 fails, so the result is 2.42. If no distance passes, 0 is
        /// returned.
        /// </summary>
        private double CalculateDistance(double lightPointHeight, double cAngleLeoLeftInDeg, double cAngleLeoRightInDeg)
        {
            var distance = new Distance(1);
            while (distance.Continue())
            {
                if (!this.CheckDistance(lightPointHeight, distance.CurrentDistance, cAngleLeoLeftInDeg, cAngleLeoRightInDeg))
                {
                    distance.DecStep();
                }
            }

            return distance.CurrentDistance;
        }

        private bool CheckDistance(
            double lightPointHeight,
            double distanceBetweenLeos,
            double cAngleLeoLeftInDeg,
            double cAngleLeoRightInDeg)
        {
            // Diversity is tracked over the centre-line points of this single check.
            var diversity = new Diversity(this.InputParams.MaxDiversity);
            uint pointCount = 10;
            double divisor = 2;
            // Sampling covers 11 points from 0 to half the spacing, unless there is a wall or a
            // gap over 180; then it covers 21 points across the whole spacing. Example: spacing 4
            // m with angles 0 and 180 gives posX 0, 0.2, ..., 2.0.
            if (cAngleLeoRightInDeg - cAngleLeoLeftInDeg > 180 || cAngleLeoLeftInDeg < 0 || cAngleLeoRightInDeg < 0)
            {
                pointCount = 20;
                divisor = 1;
            }

            // Check center line
            for (uint i = 0; i <= pointCount; i++)
            {
                var posX = distanceBetweenLeos * i / (pointCount * divisor);
                var illuminance = this.GetIlluminance(lightPointHeight, distanceBetweenLeos, posX, 0, cAngleLeoLeftInDeg, cAngleLeoRightInDeg);
                if (illuminance < this.InputParams.EMinCenterLine)
                {
                    return false;
                }

                if (!diversity.UpdateAndTest(illuminance))
                {
                    return false;
                }
            }

            if (!_isEscapeRoute)
            {
                return true;
            }

            // Check half width of the escape route
            for (uint i = 0; i <= pointCount; i++)
            {
                var posX = distanceBetweenLeos * i / (pointCount * divisor);
                var illuminance = this.GetIlluminance(lightPointHeight, distanceBetweenLeos, posX, this.InputParams.EscapeRouteWidth / 4, cAngleLeoLeftInDeg, cAngleLeoRightInDeg);
                if (illuminance < this.InputParams.EMinHalfWidth)
                {
                    return false;
                }
            }

            return true;
        }

        private void CheckLeosForSubdividing(double lightPointHeight)
        {
            for (var i = 0; i < this._photometryDataInfos.Count; i++)
            {
                var photometryDataInfo = this._photometryDataInfos[i];
                var leo = (ILightEmittingObject)photometryDataInfo.Leo;
                // Length wins a tie with Width.
                var maxDimension = Math.Max(leo.Length, leo.Width);
                photometryDataInfo.IdxMaxDimension = maxDimension.Equals(leo.Length)
                    ? PhotometryDataInfo.Dimension.Length
                    : PhotometryDataInfo.Dimension.Width;

                // mm -> m
                maxDimension /= 1000;
                // Compares the largest dimension in metres with 20 % of the height. Example: 1200
                // mm at 3 m gives 1.2 > 0.6, so floor(2) = 2 subdivisions, i.e. three segments; at
                // 8 m, 1.2 < 1.6 gives 0. A height of zero or less gives 0.
                var maxSegmentLength = lightPointHeight * 0.2;
                if (maxDimension > maxSegmentLength && maxSegmentLength > 0)
                {
                    photometryDataInfo.NumSubdivisions = (int)Math.Floor(maxDimension / maxSegmentLength);
                }
                else
                {
                    photometryDataInfo.NumSubdivisions = 0;
                }

                this._photometryDataInfos[i] = photometryDataInfo;
            }
        }

        private double GetIlluminance(
            double lightPointHeight,
            double distanceBetweenLeos,
            double calcPointPosX,
            double calcPointPosY,
            double cAngleLeoLeftInDeg,
            double cAngleLeoRightInDeg)
        {
            // The left luminaire sits at the origin and the right one a spacing along X, both at
            // lightPointHeight; calculation points lie on the floor at Z = 0.
            var leoLeftPosition = new Vector3D(0, 0, lightPointHeight);
            var leoRightPosition = new Vector3D(distanceBetweenLeos, 0, lightPointHeight);
            var calcPoint = new Vector3D(calcPointPosX, calcPointPosY, 0);

            // A negative angle means there is no luminaire (wall)
            var illuminanceLeft = cAngleLeoLeftInDeg < 0 ? 0 : this.GetIlluminance(leoLeftPosition, calcPoint, cAngleLeoLeftInDeg);
            var illuminanceRight = cAngleLeoRightInDeg < 0 ? 0 : this.GetIlluminance(leoRightPosition, calcPoint, cAngleLeoRightInDeg);
            return illuminanceLeft + illuminanceRight;
        }

        private double GetIlluminance(Vector3D lightPointPosition, Vector3D calcPoint, double cAngleInDeg)
        {
            // Adds the contribution of every data set at the same position, each modelled whole or
            // as segments as set by CheckLeosForSubdividing.
            double illuminance = 0;
            foreach (var photometryDataInfo in this._photometryDataInfos)
            {
                if (photometryDataInfo.NumSubdivisions == 0)
                {
                    illuminance += this.CalculateIlluminance(photometryDataInfo, lightPointPosition, calcPoint, cAngleInDeg);
                }
                else
                {
                    illuminance += this.CalculateIlluminanceSubdivided(photometryDataInfo, lightPointPosition, calcPoint, cAngleInDeg);
                }
            }

            return illuminance;
        }

        private double CalculateIlluminance(
            PhotometryDataInfo photometryDataInfo,
            Vector3D lightPointPosition,
            Vector3D calcPoint,
            double cAngleInDeg)
        {
            this.CalcGAngleAndDistance(lightPointPosition, calcPoint, out var gAngleInRad, out var distanceLeoCalcPoint);
            var azimuthOffsetInRad = this.GetAzimuthOffsetInRad(lightPointPosition, calcPoint);
            // The C angle is shifted by the calculation point's azimuth offset before the
            // intensity lookup.
            cAngleInDeg = this.NormalizeAngle(cAngleInDeg + azimuthOffsetInRad.ToDegree());
            // The summed integrated flux scales the intensity in PhotometryInverseSquareLaw.
            var luminaireFlux = photometryDataInfo.PhotometryData.Calculations.IntegratedFluxes.Sum;
            return this.PhotometryInverseSquareLaw(photometryDataInfo, distanceLeoCalcPoint, cAngleInDeg, gAngleInRad, luminaireFlux);
        }

        private double CalculateIlluminanceSubdivided(
            PhotometryDataInfo photometryDataInfo,
            Vector3D lightPointPosition,
            Vector3D calcPoint,
            double cAngleInDeg)
        {
            var azimuthOffsetInRad = this.GetAzimuthOffsetInRad(lightPointPosition, calcPoint);
            var rotationInRad = this.NormalizeAngle(cAngleInDeg + azimuthOffsetInRad.ToDegree()).ToRadian();
            var isLengthMaxDimension = photometryDataInfo.IdxMaxDimension == PhotometryDataInfo.Dimension.Length;
            var leo = (ILightEmittingObject)photometryDataInfo.Leo;
            var maxDimension = isLengthMaxDimension ? leo.Length : leo.Width;

            // mm -> m
            maxDimension /= 1000;
            // Segments split the largest dimension evenly around the luminaire centre, each with
            // an equal share of flux. Example: 1.2 m with 2 subdivisions gives three 0.4 m
            // segments centred at -0.4, 0 and 0.4.
            var segmentPosition = -maxDimension / 2;
            var segmentLength = maxDimension / (photometryDataInfo.NumSubdivisions + 1);
            var segmentFlux = photometryDataInfo.PhotometryData.Calculations.IntegratedFluxes.Sum / (photometryDataInfo.NumSubdivisions + 1);
            double illuminance = 0;
            for (uint i = 0; i <= photometryDataInfo.NumSubdivisions; i++)
            {
                // The first step is half a segment so positions are segment centres.
                segmentPosition += i == 0 ? segmentLength / 2 : segmentLength;
                var segmentLightPoint = new Vector3D(lightPointPosition);
                var offsetAlong = Math.Cos(rotationInRad) * segmentPosition;
                var offsetAcross = -Math.Sin(rotationInRad) * segmentPosition;
                // The along offset goes to X when Length is the largest dimension and to Y when
                // Width is.
                if (isLengthMaxDimension)
                {
                    segmentLightPoint[0] += offsetAlong;
                    segmentLightPoint[1] += offsetAcross;
                }
                else
                {
                    segmentLightPoint[0] += offsetAcross;
                    segmentLightPoint[1] += offsetAlong;
                }

                this.CalcGAngleAndDistance(segmentLightPoint, calcPoint, out var gAngleInRad, out var distanceLeoCalcPoint);
                var distanceInX = Math.Abs(calcPoint.X - segmentLightPoint.X);
                // The segment's C angle adds the atan2 of the segment's Y offset from the
                // luminaire centre over its X gap to the calculation point.
                var segmentOffsetInDeg = Math.Atan2(Math.Abs(segmentLightPoint.Y - lightPointPosition.Y), distanceInX).ToDegree();
                var segmentCAngleInDeg = this.NormalizeAngle(segmentOffsetInDeg + cAngleInDeg);
                illuminance += this.PhotometryInverseSquareLaw(photometryDataInfo, distanceLeoCalcPoint, segmentCAngleInDeg, gAngleInRad, segmentFlux);
            }

            return illuminance;
        }

        private void CalcGAngleAndDistance(
            Vector3D lightPointPosition,
            Vector3D calcPoint,
            out double gAngleInRad,
            out double distanceLeoCalcPoint)
        {
            var direction = calcPoint - lightPointPosition;
            distanceLeoCalcPoint = direction.GetLength();
            // Calculation points lie at Z = 0, so the luminaire's Z is the vertical drop. Example:
            // height 3 and horizontal gap 4 give distance 5 and gamma acos(0.6), about 53.1
            // degrees.
            gAngleInRad = Math.Acos(lightPointPosition.Z / distanceLeoCalcPoint);
        }

        private double GetAzimuthOffsetInRad(Vector3D lightPointPosition, Vector3D calcPointPosition)
        {
            var distanceInX = Math.Abs(lightPointPosition.X - calcPointPosition.X);
            // Absolute values keep the result between 0 and pi/2 on any side; a point straight
            // along X gives 0.
            return Math.Atan2(Math.Abs(lightPointPosition.Y - calcPointPosition.Y), distanceInX);
        }

        private double NormalizeAngle(double angleInDeg)
        {
            // Only values above 360 or below -360 are wrapped, so 405 becomes 45, while 360 and
            // negatives down to -360 stay unchanged.
            while (angleInDeg > 360)
            {
                angleInDeg -= 360;
            }

            while (angleInDeg < -360)
            {
                angleInDeg += 360;
            }

            return angleInDeg;
        }

        private double PhotometryInverseSquareLaw(
            PhotometryDataInfo photometryDataInfo,
            double distanceLeoCalcPoint,
            double cAngleInDeg,
            double gAngleInRad,
            double luminaireFlux)
        {
            var intensity = photometryDataInfo.PhotometryData.Calculations.GetIntensity(
                default(InterpolationType), cAngleInDeg, gAngleInRad.ToDegree(), true);
            // Intensity times flux / 1000, divided by distance squared and times cos gamma.
            // Example: 200, flux 300, 5 m and cos 0.6 give 200 * 0.3 / 25 * 0.6 = 1.44.
            return intensity * luminaireFlux / 1000 / (distanceLeoCalcPoint * distanceLeoCalcPoint) * Math.Cos(gAngleInRad);
        }

        private void CreateIlluminanceGrid(
            ICalculationGrid grid,
            CoordSys3D leoCoordSys,
            ILightDistributionCalculator lightDistribution,
            double intensityFactor)
        {
            for (var i = 0; i < grid.Points.Length; i++)
            {
                // The direction runs from the grid point to the luminaire origin; its normalised
                // dot product with the Z axis gives the cosine of incidence.
                var direction = leoCoordSys.Origin - grid.Points[i];
                var distance = direction.GetLength();
                var normalizedDirection = Vector3D.Normalize(direction);
                var cosIncidence = normalizedDirection * Vector3D.ZAxis / normalizedDirection.GetLength();
                // This uses intensityFactor rather than the flux / 1000 scale of
                // PhotometryInverseSquareLaw.
                var illuminance = this.CalculateIntensityValue(normalizedDirection, lightDistribution, leoCoordSys, true)
                                  * intensityFactor * cosIncidence / (distance * distance);
                grid.Values[i] = illuminance;
            }
        }

        private double CalculateIntensityValue(
            Vector3D normalizedDirection,
            ILightDistributionCalculator calc,
            CoordSys3D leoCoordSys,
            bool considerRotation = true)
        {
            var direction = normalizedDirection;
            if (considerRotation)
            {
                direction = leoCoordSys.TransformIntoMyCoordSys(normalizedDirection);
            }

            double cAngleInRad;
            // atan2 gives values in (-pi, pi], and adding 2 pi to negative ones puts the C angle
            // in [0, 2 pi); e.g. direction (0, -1) gives -pi/2, then 270 degrees.
            if (direction.Y < 0)
            {
                cAngleInRad = Math.Atan2(direction.Y, direction.X);
                while (cAngleInRad < 0)
                {
                    cAngleInRad += 2 * Math.PI;
                }
            }
            else
            {
                cAngleInRad = Math.Atan2(direction.Y, direction.X);
            }

            // Math.Acos returns NaN outside [-1, 1], so an out-of-range Z is clamped first.
            if (direction.Z < -1 || direction.Z > 1)
            {
                ClampZ(ref direction);
            }

            // Gamma is acos of -Z: Z = -1 gives 0 degrees and Z = 1 gives 180.
            var gAngleInRad = Math.Acos(-direction.Z);
            return calc.GetIntensity(default(InterpolationType), cAngleInRad.ToDegree(), gAngleInRad.ToDegree(), false);
        }

        /// <summary>
        /// Called only for Z outside [-1, 1]: values above become 1 and values below become -1.
        /// </summary>
        private static void ClampZ(ref Vector3D v)
        {
            if (v.Z > 1)
            {
                v.Z = 1;
            }

            if (v.Z < 1)
            {
                v.Z = -1;
            }
        }
    }

    #endregion Emergency calculation method

    #region Helper Structs

    internal partial class EmergencySpacingTableMethod
    {
        /// <summary>
        /// Search state for CalculateDistance; as a struct held in a local variable, its mutating
        /// calls update that local.
        /// </summary>
        private struct Distance
        {
            private const double MIN_STEP = 0.001;

            public Distance(double startStep)
            {
                this.Step = startStep;
                this.CurrentDistance = 0;
                this.PrevDistance = 0;
            }

            private double Step { get; set; }

            public double CurrentDistance { get; set; }

            private double PrevDistance { get; set; }

            public bool Continue()
            {
                // Stops once the step has shrunk to MIN_STEP, so the last refinement actually used
                // is 0.01 m.
                var cont = this.Step > MIN_STEP;
                if (cont)
                {
                    this.PrevDistance = this.CurrentDistance;
                    this.CurrentDistance += this.Step;
                }

                return cont;
            }

            public void DecStep()
            {
                // Steps back to the last passing distance and refines by a factor of ten.
                this.Step /= 10;
                this.CurrentDistance = this.PrevDistance;
            }
        }

        /// <summary>
        /// Running minimum and maximum of sampled illuminances; starting Max at MinValue and Min at
        /// MaxValue lets the first value set both.
        /// </summary>
        private struct Diversity
        {
            public Diversity(double limit)
            {
                this.Limit = limit;
                this.Max = double.MinValue;
                this.Min = double.MaxValue;
            }

            private double Min { get; set; }

            private double Max { get; set; }

            private double Limit { get; }

            public bool UpdateAndTest(double illuminance)
            {
                this.Min = Math.Min(illuminance, this.Min);
                this.Max = Math.Max(illuminance, this.Max);

                // Fails when min / max drops below 1 / Limit. Example: Limit 40 needs a ratio of
                // at least 0.025, so min 0.5 with max 25 (0.02) fails.
                if (this.Min / this.Max < 1 / this.Limit)
                {
                    return false;
                }

                return true;
            }
        }
    }

    #endregion Helper Structs
}
