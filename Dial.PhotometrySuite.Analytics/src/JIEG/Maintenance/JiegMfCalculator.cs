/*
 * Answers maintenance-factor queries from fixed lookup tables: LED factors by lamp grade,
 * luminaire type, rated lifetime and environment; lamp changing intervals in hours for
 * conventional lamps and for LED lifetimes; and the lifetimes allowed for each LED grade. Each
 * lookup checks its keys first and throws ArgumentException for an unlisted combination, then
 * returns the stored number without computing anything. The environment enum's integer value
 * indexes three-element arrays. GetDurationTimeForLed yields exactly the lifetimes that
 * MfTableForLed holds for that grade, so passing its results to GetMfForLed never fails the
 * lifetime check. User-defined factors instead go through a value table that receives the caller's
 * own points.
 */
using System;
using System.Collections.Generic;
using Dial.PhotometrySuite.Core;
using Dial.PhotometrySuite.Core.Public;
using Dial.PhotometrySuite.Analytics.Public;

namespace Dial.PhotometrySuite.Analytics.JIEG.Maintenance
{
    /// <summary>
    /// Holds only static tables plus one value-table instance, so every lookup here is read-only;
    /// the indoor and outdoor calculators derive from it and add their own conventional-lamp factor
    /// tables.
    /// </summary>
    internal class JiegMfCalculator : IJiegMfCalculator
    {
        /// <summary>
        /// Lifetimes offered for the LEDL70_40 grade; these three are exactly the keys stored under
        /// that grade in MfTableForLed, which is why H60000 is absent.
        /// </summary>
        private static readonly JiegMfLifetime[] DurationOfLedMl70_40 =
            new[] { JiegMfLifetime.H10000, JiegMfLifetime.H20000, JiegMfLifetime.H40000 };

        /// <summary>
        /// Lifetimes for LEDL70_60, adding H60000; they match the four keys stored under that grade
        /// in MfTableForLed.
        /// </summary>
        private static readonly JiegMfLifetime[] DurationOfLedMl70_60 =
           new[] { JiegMfLifetime.H10000, JiegMfLifetime.H20000, JiegMfLifetime.H40000, JiegMfLifetime.H60000 };

        /// <summary>
        /// Hours between lamp changes for each LED lifetime; each number equals the hours in the
        /// member name, e.g. H40000 maps to 40000.
        /// </summary>
        private static readonly Dictionary<JiegMfLifetime, int> LampChangingIntervalsLED = new()
        {
            {JiegMfLifetime.H10000, 10000},
            {JiegMfLifetime.H20000, 20000},
            {JiegMfLifetime.H40000, 40000},
            {JiegMfLifetime.H60000, 60000},
        };

        /// <summary>
        /// Changing intervals in hours for the eleven conventional lamp types, from 1000 for
        /// IncandescentLampLW up to 20000 for HighPressureSodiumLampNH. LED grades are not keys, so
        /// GetLampChangingInterval(JiegMfLampType) rejects them.
        /// </summary>
        private static readonly Dictionary<JiegMfLampType, int> LampChangingIntervalsOther = new()
        {
            {JiegMfLampType.HighPressureSodiumLampNH, 20000},
            {JiegMfLampType.MercuryFluorescentLampHF, 10000},
            {JiegMfLampType.MetalHalideLampML, 8000},
            {JiegMfLampType.MetalHalideLampM, 7000},
            {JiegMfLampType.CompactSelfBallastedFluorescentLampEFA, 5000},
            {JiegMfLampType.CompactFluorescentLampFHT, 8000},
            {JiegMfLampType.FluorescentLampFLR, 10000},
            {JiegMfLampType.FluorescentLampFHF, 10000},
            {JiegMfLampType.KryptonIncandescentLampLDS, 2000},
            {JiegMfLampType.TungstenHalogenLampJD, 2000},
            {JiegMfLampType.IncandescentLampLW, 1000},
        };

        /// <summary>
        /// Nested as grade, then luminaire type, then lifetime, ending in three factors indexed by
        /// environment. In every row the factor falls from index 0 to index 2, and it also falls as
        /// the lifetime grows; TypeF rows repeat the TypeJ rows for both grades. For the same
        /// luminaire and lifetime, LEDL70_60 gives the higher factor, e.g. TypeJ at H40000 with
        /// index 0 is 0.69 for LEDL70_40 but 0.78 for LEDL70_60.
        /// </summary>
        private static readonly Dictionary<JiegMfLampType, Dictionary<JiegMfLuminaireType, Dictionary<JiegMfLifetime, double[]>>>
            MfTableForLed = new()
            {
                {
                    JiegMfLampType.LEDL70_40, new Dictionary<JiegMfLuminaireType, Dictionary<JiegMfLifetime, double[]>>
                    {
                        {
                            JiegMfLuminaireType.TypeJ, new Dictionary<JiegMfLifetime, double[]>
                            {
                                {JiegMfLifetime.H10000, new[] {0.91, 0.88, 0.83}},
                                {JiegMfLifetime.H20000, new[] {0.83, 0.81, 0.77}},
                                {JiegMfLifetime.H40000, new[] {0.69, 0.67, 0.63}},
                            }
                        },
                        {
                            JiegMfLuminaireType.TypeU1, new Dictionary<JiegMfLifetime, double[]>
                            {
                                {JiegMfLifetime.H10000, new[] {0.88, 0.83, 0.74}},
                                {JiegMfLifetime.H20000, new[] {0.81, 0.77, 0.68}},
                                {JiegMfLifetime.H40000, new[] {0.67, 0.63, 0.56}},
                            }
                        },
                        {
                            JiegMfLuminaireType.TypeU2, new Dictionary<JiegMfLifetime, double[]>
                            {
                                {JiegMfLifetime.H10000, new[] {0.83, 0.79, 0.74}},
                                {JiegMfLifetime.H20000, new[] {0.77, 0.72, 0.68}},
                                {JiegMfLifetime.H40000, new[] {0.63, 0.60, 0.56}},
                            }
                        },
                        {
                            JiegMfLuminaireType.TypeF, new Dictionary<JiegMfLifetime, double[]>
                            {
                                {JiegMfLifetime.H10000, new[] {0.91, 0.88, 0.83}},
                                {JiegMfLifetime.H20000, new[] {0.83, 0.81, 0.77}},
                                {JiegMfLifetime.H40000, new[] {0.69, 0.67, 0.63}},
                            }
                        }
                    }
                },
                {
                    JiegMfLampType.LEDL70_60, new Dictionary<JiegMfLuminaireType, Dictionary<JiegMfLifetime, double[]>>
                    {
                        {
                            JiegMfLuminaireType.TypeJ, new Dictionary<JiegMfLifetime, double[]>
                            {
                                {JiegMfLifetime.H10000, new[] {0.93, 0.90, 0.86}},
                                {JiegMfLifetime.H20000, new[] {0.88, 0.86, 0.81}},
                                {JiegMfLifetime.H40000, new[] {0.78, 0.76, 0.72}},
                                {JiegMfLifetime.H60000, new[] {0.69, 0.67, 0.63}},
                            }
                        },
                        {
                            JiegMfLuminaireType.TypeU1, new Dictionary<JiegMfLifetime, double[]>
                            {
                                {JiegMfLifetime.H10000, new[] {0.90, 0.86, 0.76}},
                                {JiegMfLifetime.H20000, new[] {0.86, 0.81, 0.72}},
                                {JiegMfLifetime.H40000, new[] {0.76, 0.72, 0.64}},
                                {JiegMfLifetime.H60000, new[] {0.67, 0.63, 0.56}},
                            }
                        },
                        {
                            JiegMfLuminaireType.TypeU2, new Dictionary<JiegMfLifetime, double[]>
                            {
                                {JiegMfLifetime.H10000, new[] {0.86, 0.81, 0.76}},
                                {JiegMfLifetime.H20000, new[] {0.81, 0.77, 0.72}},
                                {JiegMfLifetime.H40000, new[] {0.72, 0.68, 0.64}},
                                {JiegMfLifetime.H60000, new[] {0.63, 0.60, 0.56}},
                            }
                        },
                        {
                            JiegMfLuminaireType.TypeF, new Dictionary<JiegMfLifetime, double[]>
                            {
                                {JiegMfLifetime.H10000, new[] {0.93, 0.90, 0.86}},
                                {JiegMfLifetime.H20000, new[] {0.88, 0.86, 0.81}},
                                {JiegMfLifetime.H40000, new[] {0.78, 0.76, 0.72}},
                                {JiegMfLifetime.H60000, new[] {0.69, 0.67, 0.63}},
                            }
                        }
                    }
                }
            };

        /// <summary>
        /// Built from three empty arrays and given no data here; GetUserDefinedMf passes every
        /// point list in on each call, so one instance serves all requests to this calculator.
        /// </summary>
        private readonly IValueTable ValueTable = Core.Module.CreateValueTable(new double[] { }, new double[] { }, new double[] { });

        /// <summary>
        /// Checks each key level in order, so the exception message names the first argument that
        /// has no entry. Example: LEDL70_40, TypeU1, H20000 and an environment whose integer value
        /// is 1 return 0.77. Asking LEDL70_40 for H60000 fails at the lifetime check, because only
        /// LEDL70_60 lists that lifetime.
        /// </summary>
        public double GetMfForLed(JiegMfLuminaireType lumType, JiegMfLampType lampType, JiegMfEnvironment environment,
            JiegMfLifetime mfLifetime)
        {
            if (!MfTableForLed.ContainsKey(lampType)) throw new ArgumentException("JiegMfLampType is not allowed!");
            if (!MfTableForLed[lampType].ContainsKey(lumType)) throw new ArgumentException("JiegMfLuminaireType is not allowed!");
            if(!MfTableForLed[lampType][lumType].ContainsKey(mfLifetime)) throw new ArgumentException("JiegMfLifetime is not allowed!");
            // The environment is not checked; an enum value whose integer lies outside 0 to 2
            // makes this array access throw IndexOutOfRangeException instead of ArgumentException.
            return MfTableForLed[lampType][lumType][mfLifetime][(int)environment];
        }

        /// <summary>
        /// Interpolates within a user-supplied factor table for the chosen environment. The
        /// intervals array and each array of values are expected to be the same length, because
        /// intervals.Length is passed as the point count. A conditions key missing from mfValues
        /// throws KeyNotFoundException. The mfInterval argument is used as the lookup parameter.
        /// </summary>
        public double GetUserDefinedMf(double[] intervals, Dictionary<JiegMfEnvironment, double[]> mfValues,
            JiegMfEnvironment conditions, DoublePositive mfInterval)
        {
            // The array for the chosen environment is passed together with the caller's intervals;
            // this method checks neither the order nor the emptiness of these arrays.
            return ValueTable.GetValueFromParams(intervals, mfValues[conditions], intervals.Length, mfInterval);
        }

        /// <summary>
        /// Overload for conventional lamps, keyed by lamp type; LED intervals are reached through
        /// the lifetime overload instead.
        /// </summary>
        public int GetLampChangingInterval(JiegMfLampType lampType)
        {
            if (!LampChangingIntervalsOther.ContainsKey(lampType))
                throw new ArgumentException("Not valid for conventional lamp types!");
            // Example: MetalHalideLampM yields 7000 hours.
            return LampChangingIntervalsOther[lampType];
        }

        /// <summary>
        /// LED overload: the interval depends only on the lifetime, not on the LED grade, so H20000
        /// yields 20000 for both grades.
        /// </summary>
        public int GetLampChangingInterval(JiegMfLifetime lifetime)
        {
            // All four listed lifetimes are keys, so this only throws for a lifetime value outside
            // that set.
            if (!LampChangingIntervalsLED.ContainsKey(lifetime))
                throw new ArgumentException("Not valid for LED lamp types!");
            return LampChangingIntervalsLED[lifetime];
        }

        /// <summary>
        /// Returns one of the two static arrays itself rather than a copy, so every caller asking
        /// about the same grade receives the same instance.
        /// </summary>
        public IEnumerable<JiegMfLifetime> GetDurationTimeForLed(JiegMfLampType lampType)
        {
            if (lampType != JiegMfLampType.LEDL70_40 && lampType != JiegMfLampType.LEDL70_60)
                throw new ArgumentException("Not valid for conventional lamp types!");
            // Once past the check only the two LED grades remain, so any grade other than
            // LEDL70_40 is LEDL70_60.
            return lampType != JiegMfLampType.LEDL70_40 ? DurationOfLedMl70_60 : DurationOfLedMl70_40;
        }
    }
}
