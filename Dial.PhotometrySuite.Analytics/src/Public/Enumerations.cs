/*
 * Value sets shared by the analytics code: UGR table axes (room width and length, view direction,
 * luminaire spacing, reflectance combinations), solid-angle zones, lamp and luminaire categories,
 * ratings and outdoor distribution types. Only enums are declared here, and they hold no logic.
 */
using Dial.PhotometrySuite.Core.Public;
using Dial.PhotometrySuite.ErrorHandling.Public;

namespace Dial.PhotometrySuite.Analytics.Public
{
    /// <summary>
    /// UGR method rooms width.
    /// </summary>
    public enum RoomSizeX
    {
        /// <summary>
        /// The values are set explicitly and are not consecutive (0, 6, 12, 16). RoomSizeY, by
        /// contrast, runs from 0 to 5, so these members cannot be treated as a dense 0 to 3 index.
        /// </summary>
        H2 = 0,
        H4 = 6,
        H8 = 12,
        H12 = 16
    }

    /// <summary>
    /// UGR method rooms length.
    /// </summary>
    public enum RoomSizeY
    {
        H2 = 0,
        H3 = 1,
        H4 = 2,
        H6 = 3,
        H8 = 4,
        H12 = 5
    }

    /// <summary>
    /// UGR method variable used to mirror results along H = X axis.
    /// </summary>
    public enum ViewDirection
    {
        Crosswise = 0,
        Endwise = 1
    }

    /// <summary>
    /// The members run consecutively from FL = 0 to UpwardHS = 16, so any int from 0 to 16 maps to
    /// exactly one member.
    /// </summary>
    public enum SolidAngleType
    {
        FL = 0,
        FM = 1,
        FH = 2,
        FVH = 3,
        FTotal = 4,
        BL = 5,
        BM = 6,
        BH = 7,
        BVH = 8,
        BTotal = 9,
        UL = 10,
        UH = 11,
        UTotal = 12,
        DownwardSS = 13,
        DownwardHS = 14,
        UpwardSS = 15,
        UpwardHS = 16
    }

    public enum LampType
    {
        None = 0,
        T1 = 1,
        T2 = 2,
        T3 = 3,
        T4 = 4,
        T5 = 5,
        T6 = 6
    }

    /// <summary>
    /// These members have no explicit values, so they take 0, 1 and 2 in declaration order.
    /// Inserting or reordering a member changes the numbers of the ones after it.
    /// </summary>
    public enum LampModel
    {
        NotFocused,
        FocusedTight,
        FocusedWide
    }

    public enum LuminaireClass
    {
        Undefined,
        Direct,
        SemiDirect,
        DirectIndirect,
        GeneralDiffuse,
        SemiIndirect,
        Indirect
    }

    /// <summary>
    /// The implicit values run from 0 to 17 in three groups of six: B0 is 0, U0 is 6 and G0 is 12.
    /// Within each group, the digit in the name equals the offset from the group's first member.
    /// </summary>
    public enum Rating
    {
        B0, B1, B2, B3, B4, B5,
        U0, U1, U2, U3, U4, U5,
        G0, G1, G2, G3, G4, G5
    }

    public enum Transverse
    {
        Undefined = 0,
        VeryShort = 1,
        Short = 2,
        Medium = 3,
        Long = 4,
        VeryLong = 5
    }

    public enum Longitudinal
    {
        Undefined = 0,
        TypeI = 1,
        TypeII = 2,
        TypeIII = 3,
        TypeIV = 4,
        TypeV = 5,
        TypeVS = 6
    }

    public enum OutdoorLuminaireClassificationNEMA
    {
        Undefined,
        BeamType1,
        BeamType2,
        BeamType3,
        BeamType4,
        BeamType5,
        BeamType6,
        BeamType7
    }

    /// <summary>
    /// The implicit values are S1 = 0, S15 = 1 and S2 = 2, so their numbers do not follow the
    /// digits in the names.
    /// </summary>
    public enum LuminaireDistance
    {
        S1,
        S15,
        S2
    }

    public enum Reflection
    {
        Rho705020 = 0,
        Rho703020 = 1,
        Rho505020 = 2,
        Rho503020 = 3,
        Rho303020 = 4
    }
}
