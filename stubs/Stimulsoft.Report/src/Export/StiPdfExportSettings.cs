// Stands in for Stimulsoft.Report.Export.StiPdfExportSettings of the Stimulsoft Reports.Net engine.
namespace Stimulsoft.Report.Export;

public class StiPdfExportSettings
{
    /// <summary>Kept only: the PDF always embeds its fonts (subset, Unicode).</summary>
    public bool EmbeddedFonts { get; set; }

    /// <summary>Kept only: text is always written as Unicode.</summary>
    public bool UseUnicode { get; set; }

    /// <summary>Resolution in dpi at which pictures are written.</summary>
    public float ImageResolution { get; set; } = 100;

    /// <summary>JPEG quality of pictures, 0 to 1.</summary>
    public float ImageQuality { get; set; } = 0.75f;
}
