/*
 * Supplies outdoor maintenance factors for conventional lamp types alongside the LED and
 * lamp-interval lookups inherited from JiegMfCalculator. GetMfForOther resolves the luminaire
 * type, then the lamp type, then picks one of three stored factors by the environment's integer
 * value, throwing ArgumentException for unlisted keys. The lookup path matches the indoor
 * calculator line for line; only the table contents and the table's protected visibility differ.
 * The values are constants set during static initialisation and only read afterwards.
 */
using System;
using System.Collections.Generic;
using Dial.PhotometrySuite.Analytics.Public;

namespace Dial.PhotometrySuite.Analytics.JIEG.Maintenance
{
    /// <summary>
    /// A sibling of the indoor calculator rather than a subclass of it, so each keeps its own
    /// MfTableForOther and the two share only what JiegMfCalculator provides.
    /// </summary>
    internal class JiegMfCalculatorForOutdoor : JiegMfCalculator, IJiegMfCalculatorForOutdoor
    {
        /// <summary>
        /// Protected, so classes derived from this one can read the table directly; the indoor
        /// counterpart keeps its table private. Shape and key order match the indoor table: four
        /// luminaire types, each with the same eleven conventional lamps and three factors per lamp
        /// that fall from index 0 to index 2. Compared with indoor, TypeJ gives higher factors for
        /// FluorescentLampFLR and FluorescentLampFHF, e.g. 0.81 against 0.74 at index 0, and TypeU2
        /// is higher for MercuryFluorescentLampHF, HighPressureSodiumLampNH, MetalHalideLampML and
        /// MetalHalideLampM; all TypeU1 and TypeF rows are the same in both tables.
        /// </summary>
        protected static readonly Dictionary<JiegMfLuminaireType, Dictionary<JiegMfLampType, double[]>>
            MfTableForOther =
                new()
                {
                    {
                        JiegMfLuminaireType.TypeJ,
                        new Dictionary<JiegMfLampType, double[]>
                        {
                            {
                                JiegMfLampType.IncandescentLampLW,
                                new[] {0.91, 0.89, 0.84}
                            },
                            {
                                JiegMfLampType.KryptonIncandescentLampLDS,
                                new[] {0.88, 0.86, 0.81}
                            },
                            {
                                JiegMfLampType.TungstenHalogenLampJD,
                                new[] {0.91, 0.89, 0.84}
                            },
                            {
                                JiegMfLampType.CompactSelfBallastedFluorescentLampEFA,
                                new[] {0.77, 0.74, 0.7}
                            },
                            {
                                JiegMfLampType.FluorescentLampFLR,
                                new[] {0.81, 0.78, 0.74}
                            },
                            {
                                JiegMfLampType.FluorescentLampFHF,
                                new[] {0.80, 0.78, 0.73}
                            },
                            {
                                JiegMfLampType.MercuryFluorescentLampHF,
                                new[] {0.80, 0.77, 0.73}
                            },
                            {
                                JiegMfLampType.HighPressureSodiumLampNH,
                                new[] {0.85, 0.83, 0.78}
                            },
                            {
                                JiegMfLampType.MetalHalideLampML,
                                new[] {0.55, 0.53, 0.50}
                            },
                            {
                                JiegMfLampType.MetalHalideLampM,
                                new[] {0.71, 0.69, 0.65}
                            },
                            {
                                JiegMfLampType.CompactFluorescentLampFHT,
                                new[] {0.72, 0.70, 0.66}
                            }
                        }
                    },
                    {
                        JiegMfLuminaireType.TypeU1,
                        new Dictionary<JiegMfLampType, double[]>
                        {
                            {
                                JiegMfLampType.IncandescentLampLW,
                                new[] {0.84, 0.79, 0.70}
                            },
                            {
                                JiegMfLampType.KryptonIncandescentLampLDS,
                                new[] {0.81, 0.77, 0.67}
                            },
                            {
                                JiegMfLampType.TungstenHalogenLampJD,
                                new[] {0.84, 0.79, 0.70}
                            },
                            {
                                JiegMfLampType.CompactSelfBallastedFluorescentLampEFA,
                                new[] {0.70, 0.66, 0.58}
                            },
                            {
                                JiegMfLampType.FluorescentLampFLR,
                                new[] {0.74, 0.70, 0.61}
                            },
                            {
                                JiegMfLampType.FluorescentLampFHF,
                                new[] {0.73, 0.69, 0.61}
                            },
                            {
                                JiegMfLampType.MercuryFluorescentLampHF,
                                new[] {0.73, 0.69, 0.61}
                            },
                            {
                                JiegMfLampType.HighPressureSodiumLampNH,
                                new[] {0.78, 0.74, 0.65}
                            },
                            {
                                JiegMfLampType.MetalHalideLampML,
                                new[] {0.50, 0.47, 0.42}
                            },
                            {
                                JiegMfLampType.MetalHalideLampM,
                                new[] {0.65, 0.61, 0.54}
                            },
                            {
                                JiegMfLampType.CompactFluorescentLampFHT,
                                new[] {0.66, 0.63, 0.55}
                            }
                        }
                    },
                    {
                        JiegMfLuminaireType.TypeU2,
                        new Dictionary<JiegMfLampType, double[]>
                        {
                            {
                                JiegMfLampType.IncandescentLampLW,
                                new[] {0.79, 0.74, 0.70}
                            },
                            {
                                JiegMfLampType.KryptonIncandescentLampLDS,
                                new[] {0.77, 0.72, 0.67}
                            },
                            {
                                JiegMfLampType.TungstenHalogenLampJD,
                                new[] {0.79, 0.74, 0.70}
                            },
                            {
                                JiegMfLampType.CompactSelfBallastedFluorescentLampEFA,
                                new[] {0.66, 0.62, 0.58}
                            },
                            {
                                JiegMfLampType.FluorescentLampFLR,
                                new[] {0.70, 0.66, 0.61}
                            },
                            {
                                JiegMfLampType.FluorescentLampFHF,
                                new[] {0.69, 0.65, 0.61}
                            },
                            {
                                JiegMfLampType.MercuryFluorescentLampHF,
                                new[] {0.73, 0.69, 0.65}
                            },
                            {
                                JiegMfLampType.HighPressureSodiumLampNH,
                                new[] {0.78, 0.74, 0.70}
                            },
                            {
                                JiegMfLampType.MetalHalideLampML,
                                new[] {0.50, 0.47, 0.44}
                            },
                            {
                                JiegMfLampType.MetalHalideLampM,
                                new[] {0.65, 0.61, 0.58}
                            },
                            {
                                JiegMfLampType.CompactFluorescentLampFHT,
                                new[] {0.63, 0.59, 0.55}
                            }
                        }
                    },
                    {
                        JiegMfLuminaireType.TypeF,
                        new Dictionary<JiegMfLampType, double[]>
                        {
                            {
                                JiegMfLampType.IncandescentLampLW,
                                new[] {0.89, 0.84, 0.79}
                            },
                            {
                                JiegMfLampType.KryptonIncandescentLampLDS,
                                new[] {0.86, 0.81, 0.77}
                            },
                            {
                                JiegMfLampType.TungstenHalogenLampJD,
                                new[] {0.89, 0.84, 0.79}
                            },
                            {
                                JiegMfLampType.CompactSelfBallastedFluorescentLampEFA,
                                new[] {0.74, 0.70, 0.66}
                            },
                            {
                                JiegMfLampType.FluorescentLampFLR,
                                new[] {0.78, 0.74, 0.70}
                            },
                            {
                                JiegMfLampType.FluorescentLampFHF,
                                new[] {0.78, 0.73, 0.69}
                            },
                            {
                                JiegMfLampType.MercuryFluorescentLampHF,
                                new[] {0.77, 0.73, 0.69}
                            },
                            {
                                JiegMfLampType.HighPressureSodiumLampNH,
                                new[] {0.83, 0.78, 0.74}
                            },
                            {
                                JiegMfLampType.MetalHalideLampML,
                                new[] {0.53, 0.50, 0.47}
                            },
                            {
                                JiegMfLampType.MetalHalideLampM,
                                new[] {0.69, 0.65, 0.61}
                            },
                            {
                                JiegMfLampType.CompactFluorescentLampFHT,
                                new[] {0.70, 0.66, 0.63}
                            }
                        }
                    }
                };

        /// <summary>
        /// Not an override, since the base class declares no GetMfForOther; each sibling declares
        /// its own, and this one always reads the outdoor table. Example: TypeU2 with
        /// HighPressureSodiumLampNH and an environment value of 1 returns 0.74 here, while the
        /// indoor calculator returns 0.7 for the same arguments.
        /// </summary>
        public double GetMfForOther(JiegMfLuminaireType lumType, JiegMfLampType lampType, JiegMfEnvironment environment)
        {
            // Outer guard: an unlisted luminaire type becomes ArgumentException instead of the
            // indexer's KeyNotFoundException, and it is checked before the lamp type.
            if (!MfTableForOther.ContainsKey(lumType)) throw new ArgumentException("JiegMfLuminaireType is not allowed!");
            // LED grades are not keys here, so they fail with this message and must be looked up
            // through the inherited GetMfForLed together with a lifetime.
            if (!MfTableForOther[lumType].ContainsKey(lampType)) throw new ArgumentException("JiegMfLampType is not allowed!");
            // The environment's integer value is used as the index without a bounds check; a value
            // outside 0 to 2 throws IndexOutOfRangeException.
            return MfTableForOther[lumType][lampType][(int)environment];
        }
    }
}
