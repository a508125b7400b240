/*
 * Collects the report's fixed notice texts from the shared Translations resources into a
 * PdfTranslations object. It then serializes that object as a one-element array under the
 * "Resources" key, using the same wrapping as the article and manufacturer JSON.
 */
using Newtonsoft.Json;
using PdfDocument.Model;
using Translations = Dial.PlugInComponents.Translations.Translations;

namespace PdfDocument.Repositories
{
    internal class TranslationsRepository
    {
        public string GetTranslationsJson()
        {
            var trl = new PdfTranslations()
            {
                ErrorPdfIsOpen = Translations.PdfIsAlreadyOpen,
                NoticeCreatedByDial = Translations.CreatedByDialuxPlugin,
                NoticeDescription = Translations.PleaseReferToTheCatalogueForFurtherInfo.Replace("\r\n", ""),
                NoticeDesignSpecification = Translations.TechnicalAndDesignSpecificationsSubjectToChange.Replace("\r\n", ""),
                NoticeEquipment = Translations.MultipleEquipmentAvailable,
                PdfEquipmentMultiHeadline = Translations.MultipleEquipmentHeadline,
                PdfEquipmentSingleHeadline = Translations.Equipment,
                Dimension = Translations.Dimensions
            };

            string recordSeparator = "{\t\"Resources\" : [";
            string footerSeparator = "]}";

            return recordSeparator
                   + JsonConvert.SerializeObject(trl, Formatting.Indented)
                   + footerSeparator;
        }
    }
}
