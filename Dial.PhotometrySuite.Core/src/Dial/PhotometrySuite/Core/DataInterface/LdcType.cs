namespace Dial.PhotometrySuite.Core.DataInterface;

/// <summary>
/// Which half of the light distribution a calculation looks at, and which halves a luminaire emits
/// into (IntegratedFluxes.LdcType). Full (0) lets a calculation take the half the luminaire has.
/// </summary>
public enum LdcType
{
    Full = 0,
    LowerHemisphere = 1,
    UpperHemisphere = 2,

    /// <summary>
    /// A chart setting that no calculation produces.
    /// </summary>
    LambertRadial = 3,

    // Names the callers use for the values above.
    TotalLuminaire = Full,
    Both = Full,
    Unspecified = Full,
    Ge50 = Full,
    ImitateGoniometer = Full,
    LowerHalfSphere = LowerHemisphere,
    Downlight = LowerHemisphere,
    Down = LowerHemisphere,
    Direct = LowerHemisphere,
    Uplight = UpperHemisphere,
    Up = UpperHemisphere,
    Indirect = UpperHemisphere,
    IndirectIn = UpperHemisphere,
    IndirectOnly = UpperHemisphere,
    LightDistributionIndirectOnly = UpperHemisphere
}
