// Stands in for Stimulsoft.Report.StiOptions of the Stimulsoft Reports.Net engine.
namespace Stimulsoft.Report;

public static class StiOptions
{
    public static class Export
    {
        public static class Pdf
        {
            /// <summary>Kept only: the stand-in calls no Windows library.</summary>
            public static bool AllowInvokeWindowsLibraries { get; set; }
        }
    }
}

public enum StiExportFormat
{
    Pdf
}
