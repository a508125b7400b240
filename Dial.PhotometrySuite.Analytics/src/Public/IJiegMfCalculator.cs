/*
 * Declares JIEG maintenance factor lookups. LED factors take luminaire type, lamp type,
 * environment and a lifetime, while user tables take intervals with values per environment.
 * Lamp-changing intervals come from a lamp type or a lifetime, and GetDurationTimeForLed lists
 * lifetimes for a lamp type. The indoor and outdoor variants add GetMfForOther with identical
 * signatures.
 */
using Dial.PhotometrySuite.Analytics.JIEG.Maintenance;
using System.Collections.Generic;

namespace Dial.PhotometrySuite.Analytics.Public
{
    public interface IJiegMfCalculator
    {
        double GetMfForLed(JiegMfLuminaireType lumType, JiegMfLampType lampType, JiegMfEnvironment environment, JiegMfLifetime mfLifetime);

        double GetUserDefinedMf(double[] intervals, Dictionary<JiegMfEnvironment, double[]> mfValues, JiegMfEnvironment conditions, DoublePositive mfInterval);

        int GetLampChangingInterval(JiegMfLampType lampType);

        int GetLampChangingInterval(JiegMfLifetime lifetime);

        IEnumerable<JiegMfLifetime> GetDurationTimeForLed(JiegMfLampType lampType);
    }

    public interface IJiegMfCalculatorForIndoor : IJiegMfCalculator
    {
        double GetMfForOther(JiegMfLuminaireType lumType, JiegMfLampType lampType, JiegMfEnvironment environment);
    }

    public interface IJiegMfCalculatorForOutdoor : IJiegMfCalculator
    {
        double GetMfForOther(JiegMfLuminaireType lumType, JiegMfLampType lampType, JiegMfEnvironment environment);
    }
}
