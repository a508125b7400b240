/*
 * Serialized shape of the manufacturer data: the merged contact text plus the unchanged logo
 * value.
 */
namespace PdfDocument.Model
{
    public class PdfManufacturerInfoFormatted
    {
        public string ContactInformation { get; set; }
        public string PdfLogo { get; set; }
    }
}
