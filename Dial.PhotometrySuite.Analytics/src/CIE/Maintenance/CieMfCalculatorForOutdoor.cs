/*
 * Supplies maintenance factors for outdoor installations from fixed tables. A luminaire factor is
 * chosen by luminaire type, pollution column and interval. Lamp lumen and survival factors are
 * chosen by lamp type against burning-time breakpoints, and a building-opening factor by pollution
 * and environment. The LLMF and LSF arrays are read position by position against the five
 * breakpoints in PollutionCategory through GetUserDefinedLlmf and GetUserDefinedLsf, while
 * Incandescent and Halogen, whose rows are all zeros, skip those lookups and get 1.0. The room
 * factor is fixed at 1.0, and the methods only read static tables.
 */
using Dial.PhotometrySuite.Analytics.Public;
using System.Collections.Generic;

namespace Dial.PhotometrySuite.Analytics.CIE.Maintenance
{
    class CieMfCalculatorForOutdoor : CieMfCalculator, ICieMfCalculatorForOutdoor
    {
        /// <summary>
        /// For each lamp type, survival factors paired by index with the PollutionCategory
        /// breakpoints. Assigned in the static constructor.
        /// </summary>
        private static readonly Dictionary<CieMfLampType, double[]> LsfTable;

        /// <summary>
        /// For each lamp type, lumen maintenance factors in the same five-entry layout as LsfTable.
        /// Also assigned in the static constructor.
        /// </summary>
        private static readonly Dictionary<CieMfLampType, double[]> LlmfTable;

        /// <summary>
        /// Each row pairs an interval, from 0.0 to 3.0, with three factors. GetLmf picks one of
        /// them by the pollution category's integer value, so only values 0 to 2 have a column. The
        /// 0.0 row is all 1.0, and the factors fall as the interval grows, most steeply for Closed
        /// luminaires in the third column, from 1.0 down to 0.42.
        /// </summary>
        private static readonly Dictionary<CieMfLuminaireType, List<LmfTableRow>> LmfTable = new Dictionary<CieMfLuminaireType, List<LmfTableRow>> {
            {
                CieMfLuminaireType.Closed,
                new List<LmfTableRow> {
                    new LmfTableRow(0.0, new[] { 1.0, 1, 1 }),
                    new LmfTableRow(1.0, new[] { 0.82, 0.62, 0.53 }),
                    new LmfTableRow(1.5, new[] { 0.80, 0.58, 0.48 }),
                    new LmfTableRow(2.0, new[] { 0.79, 0.56, 0.45 }),
                    new LmfTableRow(2.5, new[] { 0.78, 0.54, 0.43 }),
                    new LmfTableRow(3.0, new[] { 0.78, 0.53, 0.42 })
                }
            },
            {
                CieMfLuminaireType.OpenWithTransparentEnclosure,
                new List<LmfTableRow> {
                    new LmfTableRow(0.0, new[] { 1.0, 1, 1 }),
                    new LmfTableRow(1.0, new[] { 0.92, 0.9, 0.89 }),
                    new LmfTableRow(1.5, new[] { 0.91, 0.88, 0.87 }),
                    new LmfTableRow(2.0, new[] { 0.90, 0.86, 0.84 }),
                    new LmfTableRow(2.5, new[] { 0.89, 0.84, 0.80 }),
                    new LmfTableRow(3.0, new[] { 0.88, 0.82, 0.76 })
                }
            },
            {
                CieMfLuminaireType.OpenWithoutTransparentEnclosure,
                new List<LmfTableRow> {
                    new LmfTableRow(0.0, new[] { 1.0, 1, 1 }),
                    new LmfTableRow(1.0, new[] { 0.93, 0.92, 0.91 }),
                    new LmfTableRow(1.5, new[] { 0.92, 0.91, 0.90 }),
                    new LmfTableRow(2.0, new[] { 0.91, 0.89, 0.88 }),
                    new LmfTableRow(2.5, new[] { 0.90, 0.88, 0.85 }),
                    new LmfTableRow(3.0, new[] { 0.90, 0.87, 0.83 })
                }
            }
        };

        /// <summary>
        /// Low, Medium and High each map every environment to a factor. VeryClean and Clean share a
        /// value in every category, and the factors never rise as pollution or dirt increases; for
        /// example, High with Dirty gives 0.5.
        /// </summary>
        private static readonly Dictionary<CieMfPollutionCategory, Dictionary<CieMfEnvironmentConditions, double>> PollutionTable =
            new Dictionary<CieMfPollutionCategory, Dictionary<CieMfEnvironmentConditions, double>>
            {
                {
                    CieMfPollutionCategory.Low,
                    new Dictionary<CieMfEnvironmentConditions, double>
                    {
                        { CieMfEnvironmentConditions.VeryClean, 0.9 },
                        { CieMfEnvironmentConditions.Clean, 0.9 },
                        { CieMfEnvironmentConditions.Normal, 0.8 },
                        { CieMfEnvironmentConditions.Dirty, 0.7 }
                    }
                },
                {
                    CieMfPollutionCategory.Medium,
                    new Dictionary<CieMfEnvironmentConditions, double>
                    {
                        { CieMfEnvironmentConditions.VeryClean, 0.8 },
                        { CieMfEnvironmentConditions.Clean, 0.8 },
                        { CieMfEnvironmentConditions.Normal, 0.75 },
                        { CieMfEnvironmentConditions.Dirty, 0.7 }
                    }
                },
                {
                    CieMfPollutionCategory.High,
                    new Dictionary<CieMfEnvironmentConditions, double>
                    {
                        { CieMfEnvironmentConditions.VeryClean, 0.7 },
                        { CieMfEnvironmentConditions.Clean, 0.7 },
                        { CieMfEnvironmentConditions.Normal, 0.6 },
                        { CieMfEnvironmentConditions.Dirty, 0.5 }
                    }
                }
            };

        /// <summary>
        /// Five ascending integers used as the burning-time axis for the five-entry LLMF and LSF
        /// arrays, and the source of GetLampSurvivalTime's result.
        /// </summary>
        private static readonly int[] PollutionCategory = new[] { 4000, 6000, 8000, 10000, 12000 };


        /// <summary>
        /// Static field initializers run before this body, so LmfTable and PollutionTable are
        /// already populated when the two lamp tables are assigned here.
        /// </summary>
        static CieMfCalculatorForOutdoor()
        {
            LlmfTable = new Dictionary<CieMfLampType, double[]>()
            {
                { CieMfLampType.Incandescent,                           new[] { 0.0, 0, 0, 0, 0 } },
                { CieMfLampType.Halogen,                                new[] { 0.0, 0, 0, 0, 0 } },
                { CieMfLampType.FluorescentTriPhosphorElectronicBallast,new[] { 0.95, 0.94, 0.93, 0.92, 0.91 } },
                { CieMfLampType.FluorescentTriPhosphorLowLossBallast,   new[] { 0.95, 0.94, 0.93, 0.92, 0.91 } },
                { CieMfLampType.FluorescentHaloPhosphate,               new[] { 0.82, 0.78, 0.74, 0.72, 0.71 } },
                { CieMfLampType.CompactFluorescent,                     new[] { 0.91, 0.88, 0.86, 0.85, 0.84 } },
                { CieMfLampType.Mercury,                                new[] { 0.87, 0.83, 0.80, 0.78, 0.76 } },
                { CieMfLampType.MetalHalide,                            new[] { 0.82, 0.78, 0.76, 0.74, 0.73 } },
                { CieMfLampType.CeramicMetalHalide,                     new[] { 0.82, 0.78, 0.76, 0.74, 0.73 } },
                { CieMfLampType.HighPressureSodium,                     new[] { 0.98, 0.97, 0.94, 0.91, 0.90 } },
                { CieMfLampType.LowPressureSodium,                      new[] { 0.98, 0.96, 0.93, 0.90, 0.87 } },
                { CieMfLampType.LightEmittingDiode,                     new[] { 1.0, 1, 1, 1, 1 } },
            };

            LsfTable = new Dictionary<CieMfLampType, double[]>()
            {
                { CieMfLampType.Incandescent,                           new[] { 0.0, 0, 0, 0, 0 } },
                { CieMfLampType.Halogen,                                new[] { 0.0, 0, 0, 0, 0 } },
                { CieMfLampType.FluorescentTriPhosphorElectronicBallast,new[] { 0.99, 0.99, 0.99, 0.98, 0.96 } },
                { CieMfLampType.FluorescentTriPhosphorLowLossBallast,   new[] { 0.99, 0.99, 0.99, 0.98, 0.96 } },
                { CieMfLampType.FluorescentHaloPhosphate,               new[] { 0.99, 0.98, 0.93, 0.86, 0.70 } },
                { CieMfLampType.CompactFluorescent,                     new[] { 0.98, 0.94, 0.90, 0.78, 0.50 } },
                { CieMfLampType.Mercury,                                new[] { 0.93, 0.91, 0.87, 0.82, 0.76 } },
                { CieMfLampType.MetalHalide,                            new[] { 0.98, 0.97, 0.94, 0.92, 0.88 } },
                { CieMfLampType.CeramicMetalHalide,                     new[] { 0.98, 0.97, 0.94, 0.92, 0.88 } },
                { CieMfLampType.HighPressureSodium,                     new[] { 0.98, 0.96, 0.94, 0.92, 0.89 } },
                { CieMfLampType.LowPressureSodium,                      new[] { 0.92, 0.86, 0.80, 0.74, 0.62 } },
                { CieMfLampType.LightEmittingDiode,                     new[] { 1.0, 1, 1, 1, 1 } },
            };
        }

        /// <summary>
        /// Indexing the dictionary throws KeyNotFoundException for a luminaire type without a
        /// table. GetLmf on the row list then does the interval lookup.
        /// </summary>
        public double GetLmf(CieMfLuminaireType lumType, CieMfPollutionCategory pollution, DoublePositive interval)
        {
            return LmfTable[lumType].GetLmf(interval, (int)pollution);
        }

        /// <summary>
        /// Uses caller-supplied intervals and per-pollution factor arrays instead of LmfTable.
        /// mfValues must contain the requested category or the indexer throws, and intervals.Length
        /// is passed as the point count, so each factor array needs at least that many entries.
        /// </summary>
        public double GetUserDefinedLmf(double[] intervals, Dictionary<CieMfPollutionCategory, double[]> mfValues, CieMfPollutionCategory conditions, DoublePositive mfInterval)
        {
            return ValueTable.GetValueFromParams(intervals, mfValues[conditions], intervals.Length, mfInterval);
        }

        public double GetLlmf(CieMfLampType lampType, IntPositive burningTime, bool immediateLampReplacement)
        {
            // The Incandescent and Halogen rows are all zeros, so those two and any unknown lamp
            // type return 1.0 rather than a zero factor.
            if (!LlmfTable.ContainsKey(lampType) || lampType == CieMfLampType.Incandescent || lampType == CieMfLampType.Halogen)
            {
                return 1.0;
            }

            // Passes the five breakpoints, the lamp's five factors and their count, and leaves the
            // burning-time lookup to GetUserDefinedLlmf.
            return GetUserDefinedLlmf(PollutionCategory, LlmfTable[lampType], LlmfTable[lampType].Length, burningTime, immediateLampReplacement);
        }

        public double GetLsf(CieMfLampType lampType, IntPositive burningTime, CieMfPollutionCategory pollution, bool immediateLampReplacement)
        {
            // Uses the same exclusion as GetLlmf, so excluded or unknown lamps get a survival
            // factor of 1.0.
            if (!LsfTable.ContainsKey(lampType) || lampType == CieMfLampType.Incandescent || lampType == CieMfLampType.Halogen)
            {
                return 1.0;
            }

            // Same handoff as GetLlmf, but over the LSF row through GetUserDefinedLsf.
            return GetUserDefinedLsf(PollutionCategory, LsfTable[lampType], LsfTable[lampType].Length, burningTime, immediateLampReplacement);
        }

        /// <summary>
        /// Reports the breakpoint matching the last LSF entry. With five entries for every listed
        /// lamp type, this is PollutionCategory[4], which is 12000.
        /// </summary>
        public int GetLampSurvivalTime(CieMfLampType lampType)
        {
            if (!LsfTable.ContainsKey(lampType) || lampType == CieMfLampType.Incandescent || lampType == CieMfLampType.Halogen)
            {
                // Excluded or unknown lamp types report 1000.
                return 1000;
            }

            // Guards an empty factor array, where Length - 1 would be -1 and the index would fall
            // outside PollutionCategory.
            if (LsfTable[lampType].Length == 0)
            {
                return 1000;
            }

            return PollutionCategory[LsfTable[lampType].Length - 1];
        }

        public double GetRmf(float maintenanceInterval, CieMfPollutionCategory pollution)
        {
            // Returns 1.0 for any interval and pollution category.
            return 1.0;
        }

        /// <summary>
        /// Returns 0 instead of throwing when either key is missing. For example, Medium with
        /// Normal gives 0.75.
        /// </summary>
        public double GetBuildingOpeningPollutionFactor(CieMfPollutionCategory pollution, CieMfEnvironmentConditions environment)
        {
            double result = 0;

            if (!PollutionTable.ContainsKey(pollution))
            {
                return result;
            }

            if (!PollutionTable[pollution].ContainsKey(environment))
            {
                return result;
            }

            result = PollutionTable[pollution][environment];

            return result;
        }
    }
}
