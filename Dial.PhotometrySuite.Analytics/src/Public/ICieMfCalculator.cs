/*
 * Declares CIE maintenance factor calculators. The base interface computes lamp lumen and survival
 * factors from user tables of burning times and values, a value count and a target burning time.
 * The indoor and outdoor variants add table lookups by lamp and luminaire type. Indoor lookups are
 * keyed by CieMfEnvironmentConditions and outdoor ones by CieMfPollutionCategory.
 */
using Dial.PhotometrySuite.Analytics.CIE.Maintenance;
using Dial.PhotometrySuite.Core.Public;
using System.Collections.Generic;

namespace Dial.PhotometrySuite.Analytics.Public
{
    public interface ICieMfCalculator
    {
        double GetUserDefinedLlmf(int[] burningTimes, double[] pValues, int nValues, int burningTime, bool immediateLampReplacement);

        double GetUserDefinedLsf(int[] burningTimes, double[] pValues, int nValues, int burningTime, bool immediateLampReplacement);
    }

    /// <summary>
    /// The indoor room factor takes room, work plane and mounting heights, ceiling and wall
    /// reflectances, the interval, conditions and a light distribution; positive-only inputs are
    /// typed DoublePositive or IntPositive.
    /// </summary>
    public interface ICieMfCalculatorForIndoor : ICieMfCalculator
    {
        double GetLmf(CieMfLuminaireType lumType, CieMfEnvironmentConditions environment, DoublePositive interval);

        double GetUserDefinedLmf(double[] intervals, Dictionary<CieMfEnvironmentConditions, double[]> mfValues, CieMfEnvironmentConditions conditions, DoublePositive mfInterval);

        double GetLlmf(CieMfLampType lampType, IntPositive burningTime, bool immediateLampReplacement);

        double GetLsf(CieMfLampType lampType, IntPositive burningTime, CieMfEnvironmentConditions environment, bool immediateLampReplacement);

        int GetLampSurvivalTime(CieMfLampType lampType);

        double GetRmf(double roomHeight, double workPlaneHeight, double mountingHeight, double reflectionCeiling, double reflectionWalls, double maintenanceInterval, CieMfEnvironmentConditions envConditions, ILightDistribution ld);
    }

    /// <summary>
    /// The outdoor room factor needs only a float interval and a pollution category;
    /// GetBuildingOpeningPollutionFactor combines a pollution category with environment conditions.
    /// </summary>
    public interface ICieMfCalculatorForOutdoor : ICieMfCalculator
    {
        double GetLmf(CieMfLuminaireType lumType, CieMfPollutionCategory pollution, DoublePositive interval);

        double GetUserDefinedLmf(double[] intervals, Dictionary<CieMfPollutionCategory, double[]> mfValues, CieMfPollutionCategory conditions, DoublePositive mfInterval);

        double GetLlmf(CieMfLampType lampType, IntPositive burningTime, bool immediateLampReplacement);

        double GetLsf(CieMfLampType lampType, IntPositive burningTime, CieMfPollutionCategory pollution, bool immediateLampReplacement);

        int GetLampSurvivalTime(CieMfLampType lampType);

        double GetRmf(float maintenanceInterval, CieMfPollutionCategory pollution);

        double GetBuildingOpeningPollutionFactor(CieMfPollutionCategory pollution, CieMfEnvironmentConditions environment);
    }
}
