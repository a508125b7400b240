// Stands in for Stimulsoft.Base.StiLicense of the Stimulsoft Reports.Net engine.
namespace Stimulsoft.Base;

/// <summary>
/// Holds the licence key. The stand-in knows no valid key: every report renders as unlicensed.
/// </summary>
public static class StiLicense
{
    public static string Key { get; set; }
}
