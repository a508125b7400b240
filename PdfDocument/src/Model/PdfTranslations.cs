/*
 * Translated notice texts for the report, filled by TranslationsRepository; the property names
 * serialize as the JSON keys under "Resources".
 */
namespace PdfDocument.Model
{
    class PdfTranslations
    {
        public string ErrorPdfIsOpen { get; set; }
        public string NoticeCreatedByDial { get; set; }
        public string NoticeDescription { get; set; }
        public string NoticeDesignSpecification { get; set; }
        public string NoticeEquipment { get; set; }
        public string PdfEquipmentSingleHeadline { get; set; }
        public string PdfEquipmentMultiHeadline { get; set; }
        public string Dimension { get; set; }
    }
}
