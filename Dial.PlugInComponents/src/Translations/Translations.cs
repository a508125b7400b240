/*
 * Exposes each user-interface text of the plug-in components as a static string property. Every
 * read calls ResourceManager.GetString with the property's own name as key and the shared Culture,
 * so nothing is cached per culture and a change of Culture affects the very next read. The manager
 * itself is built once, on first use, over the resources embedded in this assembly and its
 * satellite assemblies.
 */
using System.Globalization;
using System.Resources;

namespace Dial.PlugInComponents.Translations;

/// <summary>
/// The texts of the plug-in components, from Translations.resx (English) and its localised
/// satellites, looked up in Culture (the UI culture when null).
/// </summary>
public class Translations
{
    /// <summary>
    /// Backing field for ResourceManager; it stays null until the first text is read.
    /// </summary>
    private static ResourceManager _resourceManager;

    /// <summary>
    /// The base name is the namespace-qualified name of the embedded Translations resources; if it
    /// no longer matches, for example after the .resx moves or the namespace is renamed, GetString
    /// throws MissingManifestResourceException instead of returning a text. ??= builds the manager
    /// only while the field is null; two threads reading it first at the same moment may each build
    /// one, and the last assignment stays.
    /// </summary>
    public static ResourceManager ResourceManager =>
        _resourceManager ??= new ResourceManager("Dial.PlugInComponents.Translations.Translations", typeof(Translations).Assembly);

    /// <summary>
    /// Static, so it is shared by every caller in the process. When null, GetString looks texts up
    /// in the thread's CurrentUICulture; when set, e.g. to de-DE, it tries de-DE, then de, then the
    /// neutral English resources, so a key missing from a satellite still yields the English text.
    /// </summary>
    public static CultureInfo Culture { get; set; }

    /// <summary>
    /// Each property passes nameof of itself, so the key is exactly the property name (here
    /// "Adjustability"); renaming a property without renaming its .resx entry makes it return null,
    /// which is what GetString gives for a key no culture has.
    /// </summary>
    public static string Adjustability => ResourceManager.GetString(nameof(Adjustability), Culture);
    /// <summary>
    /// Ascending and Descending keys come in pairs, one pair per value; each half is its own
    /// resource entry and must exist in each language for both directions to be translated.
    /// </summary>
    public static string ArticleNameAscending => ResourceManager.GetString(nameof(ArticleNameAscending), Culture);
    public static string ArticleNameDescending => ResourceManager.GetString(nameof(ArticleNameDescending), Culture);
    public static string ArticleNumberAscending => ResourceManager.GetString(nameof(ArticleNumberAscending), Culture);
    public static string ArticleNumberDescending => ResourceManager.GetString(nameof(ArticleNumberDescending), Culture);
    public static string Cancel => ResourceManager.GetString(nameof(Cancel), Culture);
    public static string ColourAdjustable => ResourceManager.GetString(nameof(ColourAdjustable), Culture);
    public static string ColourRenderingIndex => ResourceManager.GetString(nameof(ColourRenderingIndex), Culture);
    public static string ColourTemperature => ResourceManager.GetString(nameof(ColourTemperature), Culture);
    public static string ColourTemperatureAscending => ResourceManager.GetString(nameof(ColourTemperatureAscending), Culture);
    public static string ColourTemperatureDescending => ResourceManager.GetString(nameof(ColourTemperatureDescending), Culture);
    public static string Controllability => ResourceManager.GetString(nameof(Controllability), Culture);
    public static string CreatedByDialuxPlugin => ResourceManager.GetString(nameof(CreatedByDialuxPlugin), Culture);
    public static string DaylightWhite => ResourceManager.GetString(nameof(DaylightWhite), Culture);
    /// <summary>
    /// Unit texts such as DegreesUnit, KelvinUnit or WattsUnit are resources too, so a language may
    /// render a unit symbol differently.
    /// </summary>
    public static string DegreesUnit => ResourceManager.GetString(nameof(DegreesUnit), Culture);
    public static string Dimensions => ResourceManager.GetString(nameof(Dimensions), Culture);
    public static string EmergencyLighting => ResourceManager.GetString(nameof(EmergencyLighting), Culture);
    public static string EmergencyLightingCombined => ResourceManager.GetString(nameof(EmergencyLightingCombined), Culture);
    public static string EmergencyLightingOnly => ResourceManager.GetString(nameof(EmergencyLightingOnly), Culture);
    public static string EmergencyPowerSupply => ResourceManager.GetString(nameof(EmergencyPowerSupply), Culture);
    /// <summary>
    /// nameof(Equipment) here names this class's own property, so the key is "Equipment" whatever
    /// other Equipment types are in scope.
    /// </summary>
    public static string Equipment => ResourceManager.GetString(nameof(Equipment), Culture);
    public static string ExportFormat => ResourceManager.GetString(nameof(ExportFormat), Culture);
    public static string Ies => ResourceManager.GetString(nameof(Ies), Culture);
    public static string Ik => ResourceManager.GetString(nameof(Ik), Culture);
    public static string IkImpactProtectionRating => ResourceManager.GetString(nameof(IkImpactProtectionRating), Culture);
    public static string InstallationDimensions => ResourceManager.GetString(nameof(InstallationDimensions), Culture);
    public static string Ip => ResourceManager.GetString(nameof(Ip), Culture);
    public static string IpCode => ResourceManager.GetString(nameof(IpCode), Culture);
    public static string KelvinUnit => ResourceManager.GetString(nameof(KelvinUnit), Culture);
    public static string KilogramUnit => ResourceManager.GetString(nameof(KilogramUnit), Culture);
    public static string Labelling => ResourceManager.GetString(nameof(Labelling), Culture);
    public static string Ldt => ResourceManager.GetString(nameof(Ldt), Culture);
    public static string LightDistribution => ResourceManager.GetString(nameof(LightDistribution), Culture);
    public static string LightOutputRatio => ResourceManager.GetString(nameof(LightOutputRatio), Culture);
    public static string LightSource => ResourceManager.GetString(nameof(LightSource), Culture);
    public static string LumenPerWattsUnit => ResourceManager.GetString(nameof(LumenPerWattsUnit), Culture);
    public static string LuminaireHasMoreEquipment => ResourceManager.GetString(nameof(LuminaireHasMoreEquipment), Culture);
    public static string LuminousEfficacy => ResourceManager.GetString(nameof(LuminousEfficacy), Culture);
    public static string LuminousEfficacyAscending => ResourceManager.GetString(nameof(LuminousEfficacyAscending), Culture);
    public static string LuminousEfficacyDescending => ResourceManager.GetString(nameof(LuminousEfficacyDescending), Culture);
    public static string LuminousFlux => ResourceManager.GetString(nameof(LuminousFlux), Culture);
    public static string LuminousFluxAscending => ResourceManager.GetString(nameof(LuminousFluxAscending), Culture);
    public static string LuminousFluxDescending => ResourceManager.GetString(nameof(LuminousFluxDescending), Culture);
    public static string LuminousFluxUnit => ResourceManager.GetString(nameof(LuminousFluxUnit), Culture);
    public static string MillimeterUnit => ResourceManager.GetString(nameof(MillimeterUnit), Culture);
    public static string MountingPlace => ResourceManager.GetString(nameof(MountingPlace), Culture);
    public static string MountingType => ResourceManager.GetString(nameof(MountingType), Culture);
    public static string MultipleEquipmentAvailable => ResourceManager.GetString(nameof(MultipleEquipmentAvailable), Culture);
    public static string MultipleEquipmentHeadline => ResourceManager.GetString(nameof(MultipleEquipmentHeadline), Culture);
    public static string NeutralWhite => ResourceManager.GetString(nameof(NeutralWhite), Culture);
    public static string NoEmergencyLighting => ResourceManager.GetString(nameof(NoEmergencyLighting), Culture);
    public static string NoSocket => ResourceManager.GetString(nameof(NoSocket), Culture);
    public static string NominalVoltage => ResourceManager.GetString(nameof(NominalVoltage), Culture);
    public static string NumberOfLamps => ResourceManager.GetString(nameof(NumberOfLamps), Culture);
    /// <summary>
    /// The key is the upper-case name OK; GetString matches keys case-sensitively unless IgnoreCase
    /// is set, so the .resx entry must be spelled the same.
    /// </summary>
    public static string OK => ResourceManager.GetString(nameof(OK), Culture);
    public static string OrderBy => ResourceManager.GetString(nameof(OrderBy), Culture);
    public static string Other => ResourceManager.GetString(nameof(Other), Culture);
    public static string PdfIsAlreadyOpen => ResourceManager.GetString(nameof(PdfIsAlreadyOpen), Culture);
    public static string PhotometryExport => ResourceManager.GetString(nameof(PhotometryExport), Culture);
    public static string PleaseReferToTheCatalogueForFurtherInfo => ResourceManager.GetString(nameof(PleaseReferToTheCatalogueForFurtherInfo), Culture);
    public static string Power => ResourceManager.GetString(nameof(Power), Culture);
    public static string PowerAscending => ResourceManager.GetString(nameof(PowerAscending), Culture);
    public static string PowerDescending => ResourceManager.GetString(nameof(PowerDescending), Culture);
    public static string RotationG0 => ResourceManager.GetString(nameof(RotationG0), Culture);
    public static string Shape => ResourceManager.GetString(nameof(Shape), Culture);
    public static string Socket => ResourceManager.GetString(nameof(Socket), Culture);
    public static string TechnicalAndDesignSpecificationsSubjectToChange => ResourceManager.GetString(nameof(TechnicalAndDesignSpecificationsSubjectToChange), Culture);
    public static string Tiltable => ResourceManager.GetString(nameof(Tiltable), Culture);
    /// <summary>
    /// As with every property here, the key is the name exactly as written, so the .resx entry must
    /// read UnexpectedErrorOccured too.
    /// </summary>
    public static string UnexpectedErrorOccured => ResourceManager.GetString(nameof(UnexpectedErrorOccured), Culture);
    public static string VoltUnit => ResourceManager.GetString(nameof(VoltUnit), Culture);
    public static string WarmWhite => ResourceManager.GetString(nameof(WarmWhite), Culture);
    public static string WattsUnit => ResourceManager.GetString(nameof(WattsUnit), Culture);
    public static string Weight => ResourceManager.GetString(nameof(Weight), Culture);
}
