/*
 * Utilization calculations over a room, a field arrangement and a list of light distributions.
 * Both calculations return an IEither holding either a grid result with new and maintained
 * illuminance or a string.
 */
using Dial.PhotometrySuite.Analytics.CIE.Utilization;
using Dial.PhotometrySuite.Core.Public;
using Dial.PhotometrySuite.ErrorHandling.Public;
using System.Collections.Generic;

namespace Dial.PhotometrySuite.Analytics.Public
{
    public interface IUtilizationCalculator
    {
        IRoom Room { get; }
        IFieldArrangement Arrangement { get; }
        IList<IPhotometryData> LightDistributions { get; }
        IEither<IUtilizationGridResult, string> GetIlluminanceForExistingArrangement(double maintenanceFactor);
        IEither<IUtilizationGridResult, string> GetSuggestedArrangementForIlluminance(double targetIlluminance, double maintenanceFactor);
        /// <summary>
        /// The room and arrangement are passed as arguments rather than read from the Room and
        /// Arrangement properties, and Border defaults to XandY.
        /// </summary>
        bool DoesArrangementFitInRoom(IRoom room, IFieldArrangement arrangement, Border border = Border.XandY);
    }

    public interface IUtilizationGridResult
    {
        IFieldArrangement Arrangement { get; }
        double IlluminanceNewValue { get; }
        double IlluminanceMaintenanceValue { get; }
    }
}
