/*
 * Declares the codes that describe a luminaire and its parts: light emitting object shapes,
 * mounting, reflector, louvre and diffuser materials, housing shape, suitabilities, safety marks,
 * symmetry, lamp type and control gear. Three numbering schemes appear. Some enums are plain
 * sequential lists. Mounting mode, mounting position, suitabilities and safety use single-bit
 * values that can be OR-ed into a set. The control gear codes each sit in their own hex digit, so
 * one value of each kind can share one integer. None of them carries the Flags attribute, so a
 * combined value is just an integer to the runtime.
 */
namespace Dial.PhotometrySuite.Core.BaseFormat;

public enum LightEmittingObjectShape
{
    Unknown,
    Point,
    Rectangular,
    RectangularWithLuminousSides,
    Circular,
    Ellipsoidal,
    VerticalCylinder,       // A vertical cylinder facing photometric horizontal
    VerticalEllipsoidal,    // A vertical ellipsoidal = elliptical cylinder facing photometric horizontal
    Sphere,
    EllipsoidalSpheroid,
    HorizontalCylinderAlongPhotometricHorizontal,                    // A horizontal cylinder with its long axis pointing along photometric horizontal
    HorizontalEllipsoidalAlongPhotometricHorizontal,                 // A horizontal ellipsoidal = elliptical cylinder with its long axis pointing along photometric horizontal
    HorizontalCylinderPerpendicularToPhotometricHorizontal,          // A horizontal cylinder with its long axis pointing perpendicular to photometric horizontal
    HorizontalEllipsoidalPerpendicularToPhotometricHorizontal,       // A horizontal ellipsoidal = elliptical cylinder with its long axis pointing perpendicular to photometric horizontal
    VerticalCircleFacingPhotometricHorizontal,                       // A vertical circle (disk) facing photometric horizontal
    VerticalEllipsoidalFacingPhotometricHorizontal                   // A vertical ellipsoidal = elliptical disk facing photometric horizontal
}

/// <summary>
/// Each mode is a distinct power of two, so a luminaire that fits several modes can be stored as
/// their OR, e.g. Recessed | Surface = 3. Undefined = 0 means no bit is set.
/// </summary>
public enum ElxMountingMode
{
    Undefined = 0,
    Recessed = 1,      // Unterputz
    Surface = 2,       // Aufputz
    Distant = 4,       // Freipendelnd
    Track = 8,         // Schiene
    Aimable = 16,      // Strahler
    PoleTop = 32,      // Mast (Leuchte Oben auf)
    PoleSide = 64,     // Mast (Leuchte Seitlich befestigt)
    RopeHanging = 128  // Seilabspannung
}

/// <summary>
/// Positions follow the same single-bit scheme, e.g. Ceiling | Wall = 3, and testing for one
/// position means masking its bit.
/// </summary>
public enum ElxMountingPosition
{
    Undefined = 0,
    Ceiling = 1,
    Wall = 2,
    Floor = 4,
    Object = 8,
    Ground = 16,
    Pole = 32,
    Rope = 64
}

public enum ElxReflectorType
{
    Undefined,
    Glass,
    PlasticWhite,
    PlasticMetallicMat,
    PlasticMetallicGlossy,
    MetalWhite,
    MetalMat,
    MetalGlossy,
    Without
}

public enum ElxLouvreType
{
    Undefined,
    PlasticWhite,
    PlasticMetallicMat,
    PlasticMetallicGlossy,
    MetalWhite,
    MetalMat,
    MetalGlossy,
    Without
}

public enum ElxShape
{
    Undefined,
    Sphere,
    VerticalCylinder,
    Box,
    HorizontalTube,
    QuadraticColumn
}

public enum ElxSpecificSuitabilities
{
    Undefined           = 0,
    Emergency           = 1,
    AirHandling         = 2,
    ContinuousRun       = 4,
    Configuration       = 8,
    /// <summary>
    /// None has its own bit (16), separate from Undefined = 0, so an explicit "none" is
    /// distinguishable from a value that was never given.
    /// </summary>
    None                = 16
}

public enum ElxTechnicalSafetyDefinition
{
    Undefined           = 0,
    F                   = 1,
    MM                  = 2,
    EX                  = 4,
    BallImpactProtected = 8,
    ShockProtected      = 16,
    GlowWire            = 32,
    /// <summary>
    /// As with the suitabilities, None = 64 is a bit of its own and differs from Undefined = 0.
    /// </summary>
    None                = 64
}

/// <summary>
/// These are sequential codes, not bits, so compare them for equality; C0C90 = 4 is a case of its
/// own.
/// </summary>
public enum ElxSymmetry
{
    None                = 0,
    Rotation            = 1,
    C0C180              = 2,
    C90C270             = 3,
    C0C90               = 4
}

public enum ElxLampType
{
    None                = 0,
    Incandescent        = 1,
    TungstenHalogen     = 2,
    CompactFluorescent  = 3,
    Fluorescent         = 4,
    HighPressureSodium  = 5,
    LowPressureSodium   = 6,
    HighPressureMercury = 7,
    MetalHalide         = 8,
    Special             = 9
}

public enum ElxDiffuserType
{
    Undefined,
    GlassClear,
    GlassOpal,
    PlasticClear,
    PlasticPrismatic,
    PlasticOpal,
    Without
}

/// <summary>
/// PanelM100 is 0, so an unset field of this type reads as PanelM100, not None. None is the last
/// value, 7.
/// </summary>
public enum ElxDimensionalSuitability   // Maß-Eignung
{
    PanelM100,
    PanelM150,
    PanelM200,
    Grid300,
    Grid600,
    Grid625,
    Grid675,
    None
}

/// <summary>
/// Starters use the third hex digit from the right (0x100 to 0x400), ignitors the fourth,
/// capacitors the fifth, transformers the sixth and additional features the seventh. Ballast codes
/// (0 to 17) stay below 0x100, so one value of each kind can be added into one integer without
/// overlap.
/// </summary>
public enum ElxControlGearStarter
{
    Undefined           = 0x00000000,
    Starter             = 0x00000100,
    SafetyStarter       = 0x00000200,
    /// <summary>
    /// Values inside one digit are counted, not bit flags: ElectronicStarter 0x300 has the same
    /// bits as Starter | SafetyStarter. Isolate the digit with a mask such as 0xF00 and compare it
    /// whole.
    /// </summary>
    ElectronicStarter   = 0x00000300,
    Starterless         = 0x00000400
}

public enum ElxControlGearIgnitor
{
    Undefined           = 0x00000000,
    Ignitor             = 0x00001000,
    IgnitorHotRestart   = 0x00002000,
    IgnitionCapacitor   = 0x00003000
}

public enum ElxControlGearCapacitor
{
    Undefined           = 0x00000000,
    Series              = 0x00010000,
    Parallel            = 0x00020000,
    LeadLagCircuit      = 0x00030000
}

public enum ElxControlGearTransformer
{
    Undefined           = 0x00000000,
    Magnetic            = 0x00100000,
    MagneticDimmable    = 0x00200000,
    Electronic          = 0x00300000,
    ElectronicDimmable  = 0x00400000
}

public enum ElxControlGearAdditionalFeatures
{
    Undefined           = 0x00000000,
    Remote              = 0x01000000,
    PowerReduction      = 0x02000000,
    /// <summary>
    /// The four features are counted 1 to 4 in the seventh hex digit, so a combined code can hold
    /// only one of them unambiguously.
    /// </summary>
    DifferentVoltage    = 0x03000000,
    Differentfrequency  = 0x04000000
}

/// <summary>
/// Ballast codes run from 0 to 17 without gaps and fit in the lowest byte of a combined control
/// gear code.
/// </summary>
public enum ElxControlGearBallast
{
    Undefined                            = 0,
    BallastMagnetic                   = 1,
    BallastMagneticTwoLamps              = 2,
    BallastMagneticRapidstart            = 3,
    BallastMagneticRapidstartTwoLamps    = 4,
    BallastMagneticResonantstart         = 5,
    BallastMagneticResonantstartTwoLamps = 6,
    BallastElectronic                 = 7,
    BallastElectronicDimmable            = 8,
    BallastElectronicTwoLamps            = 9,
    BallastElectronicTwoLampsDimmable    = 10,
    BallastElectronicAnyLamps            = 11,
    BallastElectronicAnyLampsDimmable    = 12,
    BallastLeakageReactance              = 13,
    BallastResistor                      = 14,
    BallastTransistor                    = 15,
    BallastHybrid                        = 16,
    BallastSpecial                       = 17
}
