/*
 * Manufacturer details from the caller, which ManufacturerInfoRepository merges into one contact
 * text block while keeping PdfLogo as given.
 */
namespace PdfDocument.Model
{
    public class PdfManufacturerInfo
    {
        public string ManufacturerName { get; set; }
        public string ManufacturerAddress { get; set; }
        public string ManufacturerMail { get; set; }
        public string ManufacturerUrl { get; set; }
        public string ManufacturerPhone { get; set; }
        public string PdfLogo { get; set; }
    }
}
