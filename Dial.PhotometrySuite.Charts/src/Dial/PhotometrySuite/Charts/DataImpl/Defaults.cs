/*
 * Wraps one ResourceManager over the assembly's embedded Defaults resources. Each string property
 * looks up the entry with its own name for Culture on every read, so a change to Culture takes
 * effect on the next read and nothing is cached here. The byte[] properties go through Pictogram,
 * which reads the matching embedded PNG into a new array on each access. A string property returns
 * null when the resources hold no entry of that name, as ResourceManager.GetString does.
 */
using System.Globalization;
using System.Resources;

namespace Dial.PhotometrySuite.Charts.DataImpl;

/// <summary>
/// The charts' default texts (Defaults.resx) and the four pictograms of the emergency spacing
/// table (Pictograms/*.png, blank placeholders), both embedded in the assembly.
/// </summary>
internal static class Defaults
{
    /// <summary>
    /// The resource manager uses this as its base name, and Pictogram uses it as the prefix of the
    /// manifest names, for example
    /// "Dial.PhotometrySuite.Charts.DataImpl.Defaults.VerticalToWall.png". It must therefore match
    /// how both kinds of resource are embedded.
    /// </summary>
    private const string BaseName = "Dial.PhotometrySuite.Charts.DataImpl.Defaults";

    /// <summary>
    /// Created once, when the type is initialised, and shared by every property below.
    /// </summary>
    internal static ResourceManager ResourceManager { get; } = new(BaseName, typeof(Defaults).Assembly);

    /// <summary>
    /// The culture the texts are looked up for; null means the current UI culture.
    /// </summary>
    internal static CultureInfo Culture { get; set; }

    /// <summary>
    /// nameof ties each resource key to its property name, so renaming a property changes the key
    /// it looks up.
    /// </summary>
    internal static string LampFluxIsZero => ResourceManager.GetString(nameof(LampFluxIsZero), Culture);

    internal static string LuminaireFluxIsZero => ResourceManager.GetString(nameof(LuminaireFluxIsZero), Culture);

    internal static string SymmetryIsMissing => ResourceManager.GetString(nameof(SymmetryIsMissing), Culture);

    internal static string LightDistributionIsIndirectOnly => ResourceManager.GetString(nameof(LightDistributionIsIndirectOnly), Culture);

    internal static string PolarLdcChartRenderIssue => ResourceManager.GetString(nameof(PolarLdcChartRenderIssue), Culture);

    internal static string CartesianLdcChartRenderIssue => ResourceManager.GetString(nameof(CartesianLdcChartRenderIssue), Culture);

    internal static string LuminanceChartRenderIssue => ResourceManager.GetString(nameof(LuminanceChartRenderIssue), Culture);

    internal static string UgrTableChartRenderIssue => ResourceManager.GetString(nameof(UgrTableChartRenderIssue), Culture);

    internal static string ConeChartRenderIssue => ResourceManager.GetString(nameof(ConeChartRenderIssue), Culture);

    internal static string IsoluxChartRenderIssue => ResourceManager.GetString(nameof(IsoluxChartRenderIssue), Culture);

    internal static string AtLeastOneBeamAngle180OrAbove => ResourceManager.GetString(nameof(AtLeastOneBeamAngle180OrAbove), Culture);

    internal static string EmergencySpacingTableHeader => ResourceManager.GetString(nameof(EmergencySpacingTableHeader), Culture);

    internal static string EmergencySpacingMaintenanceFactor => ResourceManager.GetString(nameof(EmergencySpacingMaintenanceFactor), Culture);

    internal static string EmergencySpacingEscapeRoutesCenter => ResourceManager.GetString(nameof(EmergencySpacingEscapeRoutesCenter), Culture);

    internal static string EmergencySpacingTableEscapeRoute => ResourceManager.GetString(nameof(EmergencySpacingTableEscapeRoute), Culture);

    internal static string EmergencySpacingTableAntiPanicField => ResourceManager.GetString(nameof(EmergencySpacingTableAntiPanicField), Culture);

    internal static string MountingHeight => ResourceManager.GetString(nameof(MountingHeight), Culture);

    /// <summary>
    /// Each read builds a fresh array, so a caller may change it without affecting other callers.
    /// </summary>
    internal static byte[] VerticalToWall => Pictogram(nameof(VerticalToWall));

    internal static byte[] VerticalToLuminaire => Pictogram(nameof(VerticalToLuminaire));

    internal static byte[] HorizontalToLuminaire => Pictogram(nameof(HorizontalToLuminaire));

    internal static byte[] HorizontalToWall => Pictogram(nameof(HorizontalToWall));

    private static byte[] Pictogram(string name)
    {
        // GetManifestResourceStream returns null for an unknown name. The ! operator only silences
        // the compiler, so a missing PNG surfaces as a NullReferenceException at CopyTo.
        using var stream = typeof(Defaults).Assembly.GetManifestResourceStream($"{BaseName}.{name}.png");
        // The resource stream is copied into memory so that ToArray can return all its bytes in
        // one array. Both streams are disposed when the method returns.
        using var bytes = new MemoryStream();
        stream!.CopyTo(bytes);
        return bytes.ToArray();
    }
}
