/*
 * Flat read view of one luminaire's EULUMDAT-style data: header texts, dimensions, ratios, angle
 * grids and intensities. It also gives entry points to the underlying model, the spectral
 * calculators and the light distribution calculations.
 */
using Dial.PhotometrySuite.ErrorHandling.Public;

namespace Dial.PhotometrySuite.Core.Public;

public interface IEulumdat
{
    string                    Manufacturer                { get; }
    LdtGeometry               Geometry                    { get; }
    LdtSymmetry               Symmetry                    { get; }
    /// <summary>
    /// In PhotometryData, CCount and GCount are the lengths of CAngles and GAngles, and the angle
    /// and intensity arrays come from the first light emitting object.
    /// </summary>
    int                       CCount                      { get; }
    double                    CIncrement                  { get; }
    int                       GCount                      { get; } 
    double                    GIncrement                  { get; }
    string                    ReportNumber                { get; } 
    string                    ArticleDescription          { get; }
    string                    ArticleNumber               { get; }
    string                    Filename                     { get; }
    string                    Operator                    { get; }
    IMessageHandler           MsgHandler                  { get; }
    double                    LuminaireLength             { get; }
    double                    LuminaireWidth              { get; }
    double                    LuminaireHeight             { get; }
    double                    LeoLength                   { get; }
    double                    LeoWidth                    { get; }
    double                    LeoHeightC0                 { get; }
    double                    LeoHeightC90                { get; }
    double                    LeoHeightC180               { get; }
    double                    LeoHeightC270               { get; }
    double                    DownwardFluxFraction        { get; }    // Downward flux fraction (DFF) - 0 .. 1
    double                    LightOutputRatio            { get; }         // Efficiency (LOR) - 0 .. 1
    double                    ConversionFactor            { get; }         // DF (0 .. n)
    double                    TiltDuringMeasurement       { get; }
    int                       EquipmentCount              { get; }          // Lamp data
    IList<IEulumdatEquipment> Equipments                  { get; }
    double[]                  DirectRatios                { get; }       // RO - 10 values for directratios (.3 .. .5 Lg + Bg + HCM)
    double[]                  CAngles                     { get; }
    double[]                  GAngles                     { get; }
    bool                      IsAbsolutePhotometry        { get; }
    double[]                  Intensities                 { get; }
    /// <summary>
    /// In PhotometryData, ChangeModel is ReadModel cast to the mutable interface, so both refer to
    /// one luminaire.
    /// </summary>
    ILuminaireImmutable       ReadModel                   { get; }
    ILuminaireMutable         ChangeModel                 { get; }
    /// <summary>
    /// PhotometryData throws ArgumentException from both spectral getters when the first equipment
    /// has no spectrum.
    /// </summary>
    ISpectralCalculatorCIE15  Cie15SpectralCalculations   { get; }
    ISpectralCalculatorTM30   Tm30SpectralCalculations    { get; }
    ILightDistributionCalculator     Calculations              { get; }
    IChangeableLightDistribution ChangeLightDistribution      { get; }
    /// <summary>
    /// PhotometryData returns at once for absolute data. Otherwise it rescales the intensities and
    /// replaces the first object's distribution, flux and conversion factor.
    /// </summary>
    void ConvertFromRelativeToAbsolute();
}
