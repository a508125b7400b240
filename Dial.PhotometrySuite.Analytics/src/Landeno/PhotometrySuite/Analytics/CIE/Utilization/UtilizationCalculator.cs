using System;
using System.Collections.Generic;
using System.Linq;
using Dial.PhotometrySuite.ErrorHandling.Public;
using Dial.PhotometrySuite.Analytics.Public;
using Dial.PhotometrySuite.Core.Public;
using Border = Dial.PhotometrySuite.Analytics.CIE.Utilization.Border;
using Dial.PhotometrySuite.Core.MathFunctions;

namespace Dial.PhotometrySuite.Analytics.CIE.Utilization
{
    /// <summary>
    /// Class for a calculating the utilization.
    /// </summary>
    internal class UtilizationCalculator : IUtilizationCalculator
    {
        /// <summary>
        /// This list is filled only by the flux-code constructor. When it is non-empty, the public
        /// methods take the flux-code path instead of LightDistributions.
        /// </summary>
        private readonly List<FluxCodeLeo> _fcLeos = new List<FluxCodeLeo>();

        /// <summary>
        /// Default parameterized constructor for <see cref="UtilizationCalculator"/>
        /// </summary>
        /// <param name="room">The room definition with <see cref="IRoom"/>.</param>
        /// <param name="arrangement">The arrangment definition with <see cref="IFieldArrangement"/>.</param>
        /// <param name="data">The light distribution data with <see cref="IPhotometryData"/></param>
        /// <exception cref="ArgumentNullException">When you enter null values as input parameters.</exception>
        /// <exception cref="ArgumentException">The luminous flux of the <see cref="IPhotometryData"/> is zero.</exception>
        public UtilizationCalculator(IRoom room, IFieldArrangement arrangement, IPhotometryData data)
        {
            if (room == null)
            {
                throw new ArgumentNullException(nameof(room));
            }

            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            if (arrangement == null)
            {
                throw new ArgumentNullException(nameof(arrangement));
            }

            double lumFlux = data.Calculations.IntegratedFluxes.Sum;
            // Comparing with NaN through Equals matches a NaN flux, as well as an exact zero, and
            // both are rejected.
            if (lumFlux.Equals(0.0) || lumFlux.Equals(Double.NaN))
            {
                throw new ArgumentException("Luminous flux is zero! Not possible to run a calculation.");
            }

            Room = room;
            Arrangement = arrangement;
            // A single distribution is wrapped in a list so that every path can read
            // LightDistributions in the same way.
            LightDistributions = new List<IPhotometryData> { data };
        }

        /// <summary>
        /// Default parameterized constructor for <see cref="UtilizationCalculator"/>
        /// </summary>
        /// <param name="room">The room definition with <see cref="IRoom"/>.</param>
        /// <param name="arrangement">The arrangment definition with <see cref="IFieldArrangement"/>.</param>
        /// <param name="data">The <see cref="IList"/>of light distribution data with <see cref="IPhotometryData"/></param>
        /// <exception cref="ArgumentNullException">When you enter null values as input parameters.</exception>
        /// <exception cref="ArgumentOutOfRangeException">When the list of light distribution data is empty.</exception>
        /// <exception cref="ArgumentException">The luminous flux of one or more of the <see cref="IPhotometryData"/> is zero.</exception>
        public UtilizationCalculator(IRoom room, IFieldArrangement arrangement, IList<IPhotometryData> data)
        {
            if (room == null)
            {
                throw new ArgumentNullException(nameof(room));
            }

            // The list must not be empty. Each distribution's integrated flux is checked
            // afterwards.
            if (!data.Any())
            {
                throw new ArgumentOutOfRangeException(nameof(data));
            }

            if (arrangement == null)
            {
                throw new ArgumentNullException(nameof(arrangement));
            }

            foreach (var lightDistribution in data)
            {
                double lumFlux = lightDistribution.Calculations.IntegratedFluxes.Sum;
                if (lumFlux.Equals(0.0) || lumFlux.Equals(double.NaN))
                {
                    throw new ArgumentException("Luminous flux is zero! Not possible to run a calculation.");
                }
            }

            Room = room;
            Arrangement = arrangement;
            LightDistributions = data;
        }

        /// <summary>
        /// Default parameterized constructor for <see cref="UtilizationCalculator"/>
        /// </summary>
        /// <param name="room">The room definition with <see cref="IRoom"/>.</param>
        /// <param name="arrangement">The arrangment definition with <see cref="IFieldArrangement"/>.</param>
        /// <param name="fcLeos">The <see cref="IList"/>of flux code/leo string with <see cref="FluxCodeLeo"/></param>
        /// <exception cref="ArgumentNullException">When you enter null values as input parameters.</exception>
        /// <exception cref="ArgumentOutOfRangeException">When the list of light distribution data is empty.</exception>
        public UtilizationCalculator(IRoom room, IFieldArrangement arrangement, IList<FluxCodeLeo> fcLeos)
        {
            if (room == null)
            {
                throw new ArgumentNullException(nameof(room));
            }

            if (!fcLeos.Any())
            {
                throw new ArgumentOutOfRangeException(nameof(fcLeos));
            }

            if (arrangement == null)
            {
                throw new ArgumentNullException(nameof(arrangement));
            }

            // In this constructor LightDistributions stays null. The non-empty _fcLeos sends the
            // public methods down the flux-code branch, so they never read LightDistributions
            // here.
            Room = room;
            Arrangement = arrangement;
            _fcLeos.AddRange(fcLeos);
        }

        public IRoom Room { get; }
        public IFieldArrangement Arrangement { get; }
        public IList<IPhotometryData> LightDistributions { get; }

        /// <summary>
        /// Get average illuminance for a given <see cref="IArrangement"/>.
        /// </summary>
        /// <param name="maintenanceFactor">The maintenance factor.</param>
        /// <returns>Calculated average illuminance for the given arrangement from <see cref="IRoom"/>.</returns>
        public IEither<IUtilizationGridResult, string> GetIlluminanceForExistingArrangement(double maintenanceFactor)
        {
            if (maintenanceFactor <= 0.0)
            {
                return Either.Right<IUtilizationGridResult, string>("Maintenance factor should not be negative or zero.");
            }

            // Flux-code input takes precedence. If it is present, the result comes from the codes
            // and not from any photometry data.
            if (_fcLeos.Any())
            {
                // GetLeoHeight yields either a height or an error message. The error message is
                // passed through unchanged as the Right result.
                return Arrangement.GetLeoHeight(Room.Height, _fcLeos)
                    .Case<IEither<IUtilizationGridResult, string>>(
                        res =>
                        {
                            var leos = _fcLeos.Select(fcLeo => new UtilizationLeo(maintenanceFactor, res, fcLeo))
                                .ToList();
                            var calculator = new ArrangementCalculator(Room, Arrangement, leos);
                            calculator.RunForArrangement();
                            var result = calculator.GetResults();
                            return Either.Left<IUtilizationGridResult, string>(new UtilizationGridResult(Arrangement, result));
                        }, Either.Right<IUtilizationGridResult, string>);
            }

            return Arrangement.GetLeoHeight(Room.Height, LightDistributions)
                .Case<IEither<IUtilizationGridResult, string>>(
                    res =>
                    {
                        // Only the first luminaire entry of each distribution is used, for both
                        // its total flux and its photometry.
                        var leos = LightDistributions.Select(ld => new UtilizationLeo(maintenanceFactor,
                            ld.ReadModel.Leos[0].Photometry.TotalFlux, res, ld.ReadModel.Leos[0].Photometry)).ToList();

                        var calculator = new ArrangementCalculator(Room, Arrangement, leos);
                        calculator.RunForArrangement();
                        var result = calculator.GetResults();
                        return Either.Left<IUtilizationGridResult, string>(new UtilizationGridResult(Arrangement, result));
                    }, Either.Right<IUtilizationGridResult, string>);
        }

        /// <summary>
        /// Get suggested arrangement for a given <see cref="IPhotometryData"/>
        /// </summary>
        /// <param name="targetIlluminance">Target average illuminance.</param>
        /// <param name="maintenanceFactor">The maintenance factor.</param>
        /// <returns>Suggested arrangement with configuration and related illuminance results based on given <see cref="IPhotometryData"/>.</returns>
        public IEither<IUtilizationGridResult, string> GetSuggestedArrangementForIlluminance(double targetIlluminance, double maintenanceFactor)
        {
            if (targetIlluminance <= 0.0)
            {
                return Either.Right<IUtilizationGridResult, string>("Target illuminance should not be negative or zero.");
            }

            if (maintenanceFactor <= 0.0)
            {
                return Either.Right<IUtilizationGridResult, string>("Maintenance factor should not be negative or zero.");
            }

            // The branch order matches GetIlluminanceForExistingArrangement, so flux codes take
            // precedence here as well.
            if (_fcLeos.Any())
            {
                return Arrangement.GetLeoHeight(Room.Height, _fcLeos)
                    .Case<IEither<IUtilizationGridResult, string>>(
                        res =>
                        {
                            var leos = _fcLeos.Select(fcLeo => new UtilizationLeo(maintenanceFactor, res, fcLeo))
                                .ToList();

                            var calculator = new ArrangementCalculator(Room, Arrangement, leos);
                            calculator.RunForSuggestion(targetIlluminance);
                            var result = calculator.GetResults();
                            return Either.Left<IUtilizationGridResult, string>(new UtilizationGridResult(Arrangement, result));
                        }, Either.Right<IUtilizationGridResult, string>);
            }

            return Arrangement.GetLeoHeight(Room.Height, LightDistributions)
                .Case<IEither<IUtilizationGridResult, string>>(
                    res =>
                    {
                        var leos = LightDistributions.Select(ld => new UtilizationLeo(maintenanceFactor,
                            ld.ReadModel.Leos[0].Photometry.TotalFlux, res, ld.ReadModel.Leos[0].Photometry)).ToList();

                        var calculator = new ArrangementCalculator(Room, Arrangement, leos);
                        calculator.RunForSuggestion(targetIlluminance);
                        var result = calculator.GetResults();
                        return Either.Left<IUtilizationGridResult, string>(new UtilizationGridResult(Arrangement, result));
                    }, Either.Right<IUtilizationGridResult, string>);
        }

        /// <summary>
        /// Check if the given arrangement will fit in the room.
        /// </summary>
        /// <param name="room">Current room model <see cref="IRoom"/>.</param>
        /// <param name="arrangement">Current arrangement <see cref="IFieldArrangement"/>.</param>
        /// <param name="border">The border <see cref="Border"/> to use in the check.</param>
        /// <returns>true or false depending on if the field arrangement fits in the given room model.</returns>
        public bool DoesArrangementFitInRoom(IRoom room, IFieldArrangement arrangement, Border border = Border.XandY)
        {
            // Calculate luminaire length for given room space
            var lumWidth = arrangement.LuminaireWidth;
            var lumLength = arrangement.LuminaireLength;
            // A zero width means the luminaire is treated as square, using its length for both
            // sides.
            if (arrangement.LuminaireWidth.Equals(0)) lumWidth = lumLength;
            // Only an exact 90-degree rotation swaps the footprint. Any other angle keeps the
            // unrotated sides.
            if (arrangement.LuminaireRotationInDegree.Equals(90))
            {
                var tmplumWidth = lumWidth;
                lumWidth = lumLength;
                lumLength = tmplumWidth;
            }

            // The smallest and largest X and Y positions are checked, which tests both edges.
            // Min and Max throw when there are no positions.
            var posX = arrangement.LuminairePositions.Min(p => p.Position.X);
            var posY = arrangement.LuminairePositions.Min(p => p.Position.Y);
            var maxPosX = arrangement.LuminairePositions.Max(p => p.Position.X);
            var maxPosY = arrangement.LuminairePositions.Max(p => p.Position.Y);

            switch (border)
            {
                case Border.Xonly:
                    return DoesArrangementFitImpl(posX, maxPosX, lumLength, room.Length);
                case Border.Yonly:
                    return DoesArrangementFitImpl(posY, maxPosY, lumWidth, room.Width);
                default:
                    return DoesArrangementFitImpl(posX, maxPosX, lumLength, room.Length) && DoesArrangementFitImpl(posY, maxPosY, lumWidth, room.Width);
            }
        }

        private bool DoesArrangementFitImpl(double pos, double maxPos, double length, double roomSize)
        {
            var halfLength = length / 2;

            // The layout fits along an axis when half the luminaire extent, taken from the nearest
            // position, stays at or beyond 0, and taken from the farthest position stays within the
            // room size. Example: pos 0.3 with length 0.6 gives 0, which fits.
            if (pos - halfLength < 0 || maxPos + halfLength > roomSize)
            {
                return false;
            }

            return true;
        }
    }
}
