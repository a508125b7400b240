/*
 * Defines the numeric codes for a luminaire's flux and luminance distribution class, maintenance
 * factor category, near-field distance slot and photometric type. Every enum except
 * NearfieldDistances starts with Undefined, so a zero or default value reads as not set.
 */
namespace Dial.PhotometrySuite.Core.BaseFormat;

public enum ElxFluxDistribution
{
    Undefined,
    Direct,
    SemiDirect,
    DirectIndirect,
    SemiIndirect,
    Indirect
}

public enum ElxLuminanceDistribution
{
    Undefined,
    C0C9050,
    AllC55,
    C0C9060,
    AllC65,
    C0C9070,
    AllC75,
    NotApplicable
}

public enum ElxMaintenanceFactorCategory
{
    Undefined,
    BareBatten,
    OpenTopHousing,
    ClosedTopHousing,
    EnclosedIP2X,
    DustProofIP5X,
    IndirectUplight,
    NotApplicable
}

public enum NearfieldDistances
{
    D1,
    D2,
    D3
}

public enum PhotometricType
{
    Undefined,
    TypeC,
    TypeB,
    TypeA
}
