using System;
using Dial.PhotometrySuite.Analytics.CIE.Maintenance;

namespace Dial.PhotometrySuite.Analytics.CIE;

public class RoomConstantsTable
{
    /// <summary>
    /// Each row is selected by the integer value of CieMfEnvironmentConditions, so the rows must
    /// stay in enum order. Per row, in the constructor's order: ceiling, walls, floor (not read),
    /// then the time constant tau.
    /// </summary>
    private static readonly RoomConstants[] RmcTable = {
        new RoomConstants(0.96, 0.92, 0.85, 0.5),
        new RoomConstants(0.92, 0.84, 0.7, 0.4166666666666667),
        new RoomConstants(0.83, 0.7, 0.5, 1 / 3.0),
        new RoomConstants(0.7, 0.45, 0.3, 0.25)
    };

    public static double GetReflectionForWalls(CieMfEnvironmentConditions conditions, double t)
    {
        var rmcConstants = GetRmcConstants(conditions);
        return CalculateReflection(rmcConstants.Walls, rmcConstants.Tau, t);
    }

    public static double GetReflectionForCeiling(CieMfEnvironmentConditions conditions, double t)
    {
        var rmcConstants = GetRmcConstants(conditions);
        return CalculateReflection(rmcConstants.Ceiling, rmcConstants.Tau, t);
    }

    /// <summary>
    /// Decays from 1 at t = 0 toward the floor c. Example: c = 0.92, tau = 0.5, t = 0.5 gives 0.92
    /// + 0.08 * e^-1 ≈ 0.949.
    /// </summary>
    private static double CalculateReflection(double c, double tau, double t)
    {
        return c + (1.0 - c) * Math.Exp(-t / tau);
    }

    private static RoomConstants GetRmcConstants(CieMfEnvironmentConditions environmentConditions)
    {
        var environmentConditionsValue = (int)environmentConditions;
        // Guards the array index against enum values outside 0 to 3.
        if (environmentConditionsValue < 0 || environmentConditionsValue > 3)
            throw new ArgumentOutOfRangeException(nameof(environmentConditions));

        return RmcTable[(int)environmentConditions];
    }
}
