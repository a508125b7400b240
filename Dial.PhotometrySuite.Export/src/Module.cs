using Dial.PhotometrySuite.Export.Public;

namespace Dial.PhotometrySuite.Export;

/// <summary>
/// Factory entry points of the photometry export.
/// </summary>
public static class Module
{
    public static ILdtExport CreateLdtExport() => new LdtExport();

    public static IIesExport CreateIesExport(ReferenceSystem referenceSystem = ReferenceSystem.Type_C) => new IesExport(referenceSystem);
}
