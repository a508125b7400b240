/*
 * Exposes an energy efficiency evaluation: reference power, useful flux, effective power,
 * consumption, index and class text, plus lamp model and cone direction. GetEnergyEfficiencyClass
 * takes a lamp type, power and two flags and returns void, and two events report step count and
 * progress as integers.
 */
using Dial.PhotometrySuite.Core.Infrastructure;
using Dial.PhotometrySuite.Core.MathFunctions;
using System;

namespace Dial.PhotometrySuite.Analytics.Public
{
    public interface IEnergyEfficiencyMethod
    {
        double Pref { get; }

        double PhiUse { get; }

        double EffectivePower { get; }

        double EnergyConsumption { get; }

        double EnergyEfficiencyIndex { get; }

        string EnergyEfficiencyClass { get; }

        LampModel LampModel { get; }

        SpherePoint3D ConeDirection { get; }

        event EventHandler<ValueEventArgs<int>> StepCountChanged;

        event EventHandler<ValueEventArgs<int>> ProgressChanged;

        void GetEnergyEfficiencyClass(LampType lampType, double effectivePower, bool isIncandescentLamp, bool useForAccentLighting);
    }
}
