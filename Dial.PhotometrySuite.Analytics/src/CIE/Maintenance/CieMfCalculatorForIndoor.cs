/*
 * Computes the CIE indoor maintenance-factor components from fixed lookup tables and a small room
 * simulation. LMF comes from per-luminaire-type rows chosen by interval and environment. LLMF, LSF
 * and lamp survival time share one set of twelve breakpoints, and each lamp row is cut off at the
 * first 0.0 in its survival-table row. The interpolation itself is done by the base class,
 * ValueTable and a list extension. RMF sizes a synthetic room to the default room index, computes
 * a result, ages the ceiling and wall reflectances, recomputes, and returns the ratio. The tables
 * are static and never written after initialisation here, so the public methods are independent
 * and can be called in any order.
 */
using System;
using System.Collections.Generic;

using Dial.PhotometrySuite.ErrorHandling.Public;
using Dial.PhotometrySuite.Core.MathFunctions;
using Dial.PhotometrySuite.Core.Public;
using Dial.PhotometrySuite.Analytics.Public;
using Dial.PhotometrySuite.Analytics.CIE.Utilization;

namespace Dial.PhotometrySuite.Analytics.CIE.Maintenance
{
    //Reference: CIE 97-2005 Maintenance of indoor electric lighting systems ISBN: 3 901 906 21 6
    internal class CieMfCalculatorForIndoor:CieMfCalculator, ICieMfCalculatorForIndoor
    {
        /// <summary>
        /// Twelve ascending x values paired with burningTime. Column i of every LlmfTable and
        /// LsfTable row belongs to EnvironmentConditions[i], so all three must keep the same length
        /// and order. GetLampSurvivalTime also returns one of these values directly.
        /// </summary>
        private static readonly int[] EnvironmentConditions = {100, 500, 1000, 2000, 4000, 6000, 8000, 10000, 12000, 15000, 20000, 30000};

        #region LMF

        /// <summary>
        /// Seven rows per luminaire type, for intervals 0.0 to 3.0 in steps of 0.5, each holding
        /// four factors. The interval picks the row and the environment picks one of the four
        /// columns. The 0.0 row is all 1.00 in every type.
        /// </summary>
        private static readonly Dictionary<CieMfLuminaireType, List<LmfTableRow>> LmfTable =
            new Dictionary<CieMfLuminaireType, List<LmfTableRow>>
                {
                    {
                        CieMfLuminaireType.Type1,
                        new List<LmfTableRow>
                            {
                                new LmfTableRow(0.0, new double[] {1.00, 1.00, 1.00, 1.00}),
                                new LmfTableRow(0.5, new double[] {0.98, 0.95, 0.92, 0.88}),
                                new LmfTableRow(1.0, new double[] {0.96, 0.93, 0.89, 0.83}),
                                new LmfTableRow(1.5, new double[] {0.95, 0.91, 0.87, 0.80}),
                                new LmfTableRow(2.0, new double[] {0.94, 0.89, 0.84, 0.78}),
                                new LmfTableRow(2.5, new double[] {0.93, 0.87, 0.82, 0.75}),
                                new LmfTableRow(3.0, new double[] {0.92, 0.85, 0.79, 0.73})
                            }
                        },
                    {
                        CieMfLuminaireType.Type2,
                        new List<LmfTableRow>
                            {
                                new LmfTableRow(0.0, new double[] {1.00, 1.00, 1.00, 1.00}),
                                new LmfTableRow(0.5, new double[] {0.96, 0.95, 0.91, 0.88}),
                                new LmfTableRow(1.0, new double[] {0.95, 0.90, 0.86, 0.83}),
                                new LmfTableRow(1.5, new double[] {0.94, 0.87, 0.83, 0.79}),
                                new LmfTableRow(2.0, new double[] {0.92, 0.84, 0.80, 0.75}),
                                new LmfTableRow(2.5, new double[] {0.91, 0.82, 0.76, 0.71}),
                                new LmfTableRow(3.0, new double[] {0.89, 0.79, 0.74, 0.68})
                            }
                        },
                    {
                        CieMfLuminaireType.Type3,
                        new List<LmfTableRow>
                            {
                                new LmfTableRow(0.0, new double[] {1.00, 1.00, 1.00, 1.00}),
                                new LmfTableRow(0.5, new double[] {0.95, 0.93, 0.89, 0.85}),
                                new LmfTableRow(1.0, new double[] {0.94, 0.89, 0.81, 0.75}),
                                new LmfTableRow(1.5, new double[] {0.93, 0.84, 0.74, 0.66}),
                                new LmfTableRow(2.0, new double[] {0.91, 0.80, 0.69, 0.59}),
                                new LmfTableRow(2.5, new double[] {0.89, 0.77, 0.64, 0.54}),
                                new LmfTableRow(3.0, new double[] {0.87, 0.74, 0.61, 0.52})
                            }
                        },
                    {
                        CieMfLuminaireType.Type4,
                        new List<LmfTableRow>
                            {
                                new LmfTableRow(0.0, new double[] {1.00, 1.00, 1.00, 1.00}),
                                new LmfTableRow(0.5, new double[] {0.94, 0.92, 0.87, 0.83}),
                                new LmfTableRow(1.0, new double[] {0.94, 0.88, 0.82, 0.77}),
                                new LmfTableRow(1.5, new double[] {0.93, 0.85, 0.79, 0.73}),
                                new LmfTableRow(2.0, new double[] {0.91, 0.83, 0.77, 0.71}),
                                new LmfTableRow(2.5, new double[] {0.90, 0.81, 0.75, 0.68}),
                                new LmfTableRow(3.0, new double[] {0.89, 0.79, 0.73, 0.65})
                            }
                        },
                    {
                        CieMfLuminaireType.Type5,
                        new List<LmfTableRow>
                            {
                                new LmfTableRow(0.0, new double[] {1.00, 1.00, 1.00, 1.00}),
                                new LmfTableRow(0.5, new double[] {0.96, 0.96, 0.93, 0.91}),
                                new LmfTableRow(1.0, new double[] {0.96, 0.94, 0.90, 0.86}),
                                new LmfTableRow(1.5, new double[] {0.95, 0.92, 0.88, 0.83}),
                                new LmfTableRow(2.0, new double[] {0.94, 0.91, 0.86, 0.81}),
                                new LmfTableRow(2.5, new double[] {0.93, 0.90, 0.85, 0.80}),
                                new LmfTableRow(3.0, new double[] {0.92, 0.90, 0.84, 0.79})
                            }
                        },
                    {
                        CieMfLuminaireType.Type6,
                        new List<LmfTableRow>
                            {
                                new LmfTableRow(0.0, new double[] {1.00, 1.00, 1.00, 1.00}),
                                new LmfTableRow(0.5, new double[] {0.94, 0.92, 0.89, 0.85}),
                                new LmfTableRow(1.0, new double[] {0.93, 0.86, 0.81, 0.74}),
                                new LmfTableRow(1.5, new double[] {0.93, 0.81, 0.73, 0.65}),
                                new LmfTableRow(2.0, new double[] {0.88, 0.77, 0.66, 0.57}),
                                new LmfTableRow(2.5, new double[] {0.86, 0.73, 0.60, 0.51}),
                                new LmfTableRow(3.0, new double[] {0.85, 0.70, 0.55, 0.45})
                            }
                        },
                    {
                        CieMfLuminaireType.Type7,
                        new List<LmfTableRow>
                            {
                                new LmfTableRow(0.0, new double[] {1.00, 1.00, 1.00, 1.00}),
                                new LmfTableRow(0.5, new double[] {1.00, 1.00, 0.99, 0.98}),
                                new LmfTableRow(1.0, new double[] {1.00, 0.99, 0.96, 0.93}),
                                new LmfTableRow(1.5, new double[] {0.99, 0.97, 0.94, 0.89}),
                                new LmfTableRow(2.0, new double[] {0.99, 0.96, 0.92, 0.87}),
                                new LmfTableRow(2.5, new double[] {0.98, 0.95, 0.91, 0.86}),
                                new LmfTableRow(3.0, new double[] {0.98, 0.95, 0.90, 0.85})
                            }
                        }
                };

        #endregion

        #region LMF

        public double GetLmf(CieMfLuminaireType lumType, CieMfEnvironmentConditions environment, DoublePositive interval)
        {
            // The row list goes to the GetLmf extension with the interval and the enum's
            // underlying integer as the column selector. A luminaire type that has no key in
            // LmfTable throws KeyNotFoundException from the dictionary indexer.
            return LmfTable[lumType].GetLmf(interval, (int) environment);
        }
        #endregion

        #region User Defined LMF

        public double GetUserDefinedLmf(double[] intervals, Dictionary<CieMfEnvironmentConditions, double[]> mfValues, CieMfEnvironmentConditions conditions, DoublePositive mfInterval)
        {
            // Same lookup shape but with caller-supplied data: intervals are the x values,
            // mfValues[conditions] the y values, and intervals.Length the point count. A condition
            // with no entry in mfValues throws KeyNotFoundException.
            return ValueTable.GetValueFromParams(intervals, mfValues[conditions], intervals.Length, mfInterval);
        }

        #endregion


        #region LLMF


        public double GetLlmf(CieMfLampType lampType, IntPositive burningTime, bool immediateLampReplacement)
        {
            // A lamp type without a row falls back to 1.00, so no lumen loss is applied.
            if (!LlmfTable.ContainsKey(lampType))
            {
                return 1.00;
            }

            // The end of usable data is taken from LsfTable, so LLMF is read only up to the
            // survival limit. For LowPressureSodium the LSF row hits 0.0 at column 9, which leaves
            // its last three LLMF values (0.67, 0.61, 0.55) out.
            var stopIndex = GetStopIndex(LsfTable[lampType]);

            // stopIndex - 1 is the last column before the first 0.0. For Incandescent that is 2,
            // because column 3 is its first zero. It goes to the base-class GetUserDefinedLlmf
            // together with the breakpoints and burningTime.
            return GetUserDefinedLlmf(EnvironmentConditions, LlmfTable[lampType], stopIndex - 1, burningTime, immediateLampReplacement);
        }

        #endregion

       /// <summary>
       /// Lumen maintenance per lamp type, one value per EnvironmentConditions breakpoint, each row
       /// starting at 1.00. Trailing 0.00 entries mark breakpoints with no data. Because the first
       /// 0.0 ends a row, a real zero factor cannot be stored mid-row.
       /// </summary>
       private static readonly Dictionary<CieMfLampType, double[]> LlmfTable = new Dictionary<CieMfLampType, double[]>
            {
                {CieMfLampType.Incandescent,                            new[] {1.00, 0.97, 0.93, 0.00, 0.00, 0.00, 0.00, 0.00, 0.00, 0.00, 0.00, 0.0}},
                {CieMfLampType.Halogen,                                 new[] {1.00, 0.99, 0.97, 0.95, 0.00, 0.00, 0.00, 0.00, 0.00, 0.00, 0.00, 0.0}},
                {CieMfLampType.FluorescentTriPhosphorElectronicBallast, new[] {1.00, 0.99, 0.98, 0.97, 0.93, 0.92, 0.90, 0.90, 0.90, 0.90, 0.90, 0.0}},
                {CieMfLampType.FluorescentTriPhosphorLowLossBallast,    new[] {1.00, 0.99, 0.98, 0.97, 0.93, 0.92, 0.90, 0.90, 0.90, 0.90, 0.00, 0.0}},
                {CieMfLampType.FluorescentHaloPhosphate,                new[] {1.00, 0.98, 0.96, 0.95, 0.87, 0.84, 0.81, 0.79, 0.77, 0.75, 0.00, 0.0}},
                {CieMfLampType.CompactFluorescent,                      new[] {1.00, 0.98, 0.97, 0.94, 0.91, 0.89, 0.87, 0.85, 0.00, 0.00, 0.00, 0.0}},
                {CieMfLampType.Mercury,                                 new[] {1.00, 0.99, 0.97, 0.93, 0.85, 0.82, 0.80, 0.79, 0.78, 0.77, 0.76, 0.0}},
                {CieMfLampType.MetalHalide,                             new[] {1.00, 0.98, 0.95, 0.90, 0.87, 0.83, 0.79, 0.65, 0.63, 0.58, 0.50, 0.0}},
                {CieMfLampType.CeramicMetalHalide,                      new[] {1.00, 0.95, 0.87, 0.75, 0.72, 0.68, 0.64, 0.60, 0.56, 0.00, 0.00, 0.0}},
                {CieMfLampType.HighPressureSodium,                      new[] {1.00, 1.00, 0.98, 0.98, 0.98, 0.97, 0.97, 0.97, 0.97, 0.96, 0.94, 0.9}},
                {CieMfLampType.LowPressureSodium,                       new[] {1.00, 0.98, 0.95, 0.94, 0.93, 0.89, 0.85, 0.79, 0.73, 0.67, 0.61, 0.55}},
                {CieMfLampType.LightEmittingDiode,                      new[] {1.00, 1.00, 1.00, 1.00, 1.00, 1.00, 1.00, 1.00, 1.00, 1.00, 1.00, 1.00}}
            };

        #region LSF

        public double GetLsf(CieMfLampType lampType, IntPositive burningTime, CieMfEnvironmentConditions environment, bool immediateLampReplacement)
        {
            // Same fallback and truncation as GetLlmf, applied here to the survival table itself.
            if (!LsfTable.ContainsKey(lampType))
            {
                return 1.00;
            }

            var stopIndex = GetStopIndex(LsfTable[lampType]);

            // For HighPressureSodium, whose row has no zero, stopIndex is 12 and index 11 (0.5) is
            // the last point used.
            return GetUserDefinedLsf(EnvironmentConditions, LsfTable[lampType], stopIndex - 1, burningTime, immediateLampReplacement);
        }

        #endregion

        /// <summary>
        /// Returns the index of the first exact 0.0, or the array length when there is none, which
        /// is the count of leading usable values. CompactFluorescent's LSF row gives 8 and
        /// LightEmittingDiode gives 12. The match is exact equality, so a small value such as 0.001
        /// still counts as data.
        /// </summary>
        private int GetStopIndex(double[] values)
        {
            var ind = Array.FindIndex(values, e => e.Equals(0.0));
            if (ind == -1)
            {
                // With no zero the whole array is data, and using the length keeps stopIndex - 1
                // on the last element.
                ind = values.Length;
            }

            return ind;
        }

        /// <summary>
        /// Lamp survival per type on the same breakpoints. This table's first zero sets the cut-off
        /// for LLMF, LSF and survival time alike. Most rows end at 0.50 just before their first
        /// 0.00; LowPressureSodium ends at 0.87 and LightEmittingDiode stays at 1.00 throughout.
        /// </summary>
        private static readonly Dictionary<CieMfLampType, double[]> LsfTable = new Dictionary<CieMfLampType, double[]>
            {
                {CieMfLampType.Incandescent,                            new[] {1.00, 0.98, 0.50, 0.00, 0.00, 0.00, 0.00, 0.00, 0.00, 0.00, 0.00, 0.0}},
                {CieMfLampType.Halogen,                                 new[] {1.00, 1.00, 0.78, 0.50, 0.00, 0.00, 0.00, 0.00, 0.00, 0.00, 0.00, 0.0}},
                {CieMfLampType.FluorescentTriPhosphorElectronicBallast, new[] {1.00, 1.00, 1.00, 1.00, 1.00, 0.99, 0.98, 0.98, 0.97, 0.94, 0.50, 0.0}},
                {CieMfLampType.FluorescentTriPhosphorLowLossBallast,    new[] {1.00, 1.00, 1.00, 1.00, 1.00, 0.99, 0.98, 0.98, 0.92, 0.50, 0.00, 0.0}},
                {CieMfLampType.FluorescentHaloPhosphate,                new[] {1.00, 1.00, 1.00, 1.00, 1.00, 0.99, 0.98, 0.98, 0.92, 0.50, 0.00, 0.0}},
                {CieMfLampType.CompactFluorescent,                      new[] {1.00, 0.99, 0.99, 0.98, 0.97, 0.94, 0.86, 0.50, 0.00, 0.00, 0.00, 0.0}},
                {CieMfLampType.Mercury,                                 new[] {1.00, 1.00, 0.99, 0.98, 0.97, 0.94, 0.90, 0.86, 0.79, 0.69, 0.50, 0.0}},
                {CieMfLampType.MetalHalide,                             new[] {1.00, 0.99, 0.99, 0.98, 0.97, 0.92, 0.86, 0.80, 0.73, 0.66, 0.50, 0.0}},
                {CieMfLampType.CeramicMetalHalide,                      new[] {1.00, 0.99, 0.99, 0.98, 0.98, 0.98, 0.95, 0.80, 0.50, 0.00, 0.00, 0.0}},
                {CieMfLampType.HighPressureSodium,                      new[] {1.00, 1.00, 1.00, 1.00, 0.99, 0.99, 0.99, 0.99, 0.97, 0.95, 0.92, 0.5}},
                {CieMfLampType.LowPressureSodium,                       new[] {1.00, 1.00, 1.00, 1.00, 0.98, 0.96, 0.93, 0.90, 0.87, 0.00, 0.00, 0.0}},
                {CieMfLampType.LightEmittingDiode,                      new[] {1.00, 1.00, 1.00, 1.00, 1.00, 1.00, 1.00, 1.00, 1.00, 1.00, 1.00, 1.00}}
            };

        #region Lamp Survival Time

        public int GetLampSurvivalTime(CieMfLampType lampType)
        {
            // An unknown lamp type reports a survival time of 1000.
            if (!LsfTable.ContainsKey(lampType))
            {
                return 1000;
            }
            var stopIndex = GetStopIndex(LsfTable[lampType]);

            // Survival time is the breakpoint of the last usable LSF column. Incandescent stops at
            // 3, giving EnvironmentConditions[2] = 1000. CompactFluorescent stops at 8, giving
            // 10000, and LightEmittingDiode at 12, giving 30000. The Length check keeps an empty
            // array, whose stopIndex is 0, from reading index -1.
            return LsfTable[lampType].Length != 0
                ? EnvironmentConditions[stopIndex - 1]
                : 1000;
        }
        #endregion

        #region RMF
        public double GetRmf(double roomHeight,
            double workPlaneHeight,
            double mountingHeight,
            double reflectionCeiling,
            double reflectionWalls,
            double maintenanceInterval,
            CieMfEnvironmentConditions envConditions,
            ILightDistribution ld)
        {   
            // Scaling zero reflectances below would leave them unchanged and the ratio at 1, so
            // returning early just skips the simulation.
            if (reflectionCeiling.IsZero() && reflectionWalls.IsZero())
            {
                return 1.0;
            }

            // Keeps the luminaire at or below the ceiling.
            if (mountingHeight > roomHeight) mountingHeight = roomHeight;
            // A mounting height below or within 0.1 of the work plane is replaced by the midpoint
            // between work plane and ceiling. For example, roomHeight 3, workPlaneHeight 0.8 and
            // mountingHeight 0.85 becomes 1.9, which keeps heightAboveWorkplane positive for the
            // sizing below.
            if (mountingHeight < (workPlaneHeight + 0.1)) mountingHeight = (workPlaneHeight + roomHeight) / 2;

            var defaultRoomIndex = Room.DefaultRoomIndex;

            var heightAboveWorkplane = mountingHeight - workPlaneHeight;

            // Builds a room whose room index L·W / (h·(L + W)) equals defaultRoomIndex; solving
            // that for W gives the next line. The +4 makes L − h·k exactly 4, so the denominator
            // is always positive. For h = 2 and an index of 1.5: L = 7, W = 7·3/4 = 5.25, and
            // 36.75 / 24.5 = 1.5.
            var roomLength = heightAboveWorkplane * defaultRoomIndex + 4;
            var roomWidth = roomLength * heightAboveWorkplane * defaultRoomIndex / (roomLength - heightAboveWorkplane * defaultRoomIndex);
            // Small square luminaire footprint, with the origin below shared by the room and the
            // arrangement.
            var luminaireSize = 0.1;

            var origin = new Point3D(0, 0, 0);

            // Floor reflectance is fixed at 0.2; only the ceiling and wall values come from the
            // caller, and only they are aged later.
            var params1 = new RoomParams
            {
                Length = roomLength,
                Width = roomWidth,
                Height = roomHeight,
                WorkplaneHeight = workPlaneHeight,
                RhoCeiling = reflectionCeiling,
                RhoWalls = reflectionWalls,
                RhoFloor = 0.2,
                Origin = origin
            };

            // The arrangement covers the room's full length and width from the same origin, with
            // no rotation or suspension.
            var params2 = new FieldArrangementParams
            {
                Length = roomLength,
                Width = roomWidth,
                LumLength = luminaireSize,
                LumWidth = luminaireSize,
                LumHeight = 0.0,
                FieldRotationInDegree = 0.0,
                LumRotationInDegree = 0.0,
                Suspension = 0.0,
                Origin = origin
            };

            // Stays 1.0 when either Create call takes its failure branch, which stores the message
            // in failureDescription instead of computing a factor.
            double resultMf = 1.0;
            string failureDescription = "";

            // Case runs the first lambda with the created room or the second with an error
            // message. The arrangement is created only inside the room's success branch, and the
            // factor only inside the arrangement's.
            Room.Create(params1)
                .Case(
                resRoom =>
                {
                    FieldArrangement.Create(params2)
                        .Case(
                        resArrangement =>
                        {
                            // A single entry at the adjusted mountingHeight, using the caller's
                            // light distribution, feeds the calculator.
                            var utilizationLeo = new UtilizationLeo(1, 1000, mountingHeight, ld);
                            var fieldParam = new ArrangementCalculator(resRoom, resArrangement,
                                new List<UtilizationLeo> { utilizationLeo });
                            // The calculator runs once, before either result is read.
                            fieldParam.RunForSuggestion(500);
                            // Baseline taken with the caller's reflectances. It must be read
                            // before SetReflectionValues changes resRoom, or both results would
                            // describe the aged room.
                            var oldParams = fieldParam.GetResults();
                            // Aged ceiling reflectance: the current value scaled by the factor
                            // RoomConstantsTable gives for this environment and maintenance
                            // interval. The wall value below is derived the same way.
                            var newCeiling = resRoom.ReflectionCeiling *
                                         RoomConstantsTable.GetReflectionForCeiling(envConditions, maintenanceInterval);
                            var newWall =
                                resRoom.ReflectionWalls * RoomConstantsTable.GetReflectionForWalls(envConditions, maintenanceInterval);
                            // fieldParam was built on this same resRoom object, which is how the
                            // aged surfaces reach the second GetResults. The work-plane
                            // reflectance is passed through unchanged.
                            resRoom.SetReflectionValues(newCeiling, newWall, resRoom.ReflectionWorkplane);
                            var newParams = fieldParam.GetResults();
                            // RMF is the aged NewValue over the baseline, so 450 against 500 gives
                            // 0.9. A zero baseline yields infinity or NaN under double division.
                            resultMf = newParams.NewValue / oldParams.NewValue;
                        },
                        msg => failureDescription = msg);
                },
                msg => failureDescription = msg);

            return resultMf;
        }

        #endregion

    }
}
