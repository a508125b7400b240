/*
 * Turns an article and manufacturer details into PDF bytes using a Stimulsoft report template.
 * CreatePdf trims the equipment list, asks the three repositories for JSON strings, picks a font,
 * hands all of it to LoadData, and then renders and exports the report into memory. The one
 * StiReport loaded in the constructor is shared by these steps. It is disposed in CreatePdf's
 * finally block and again in Dispose. CreatePdfAndSaveToFile adds only the file write.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using Dial.Infrastructure.Logging;
using PdfDocument.Model;
using PdfDocument.Repositories;
using Stimulsoft.Base;
using Stimulsoft.Report;
using Stimulsoft.Report.Export;
using Resource = PdfDocument.Resources.Resource;
using Translations = Dial.PlugInComponents.Translations.Translations;

namespace PdfDocument
{
    public partial class PdfDocument : IDisposable
    {
        private readonly StiReport _report;
        private readonly ILogger _logger;

        /// <summary>
        /// Loads the report template from the embedded resource once; every later step works on
        /// this instance.
        /// </summary>
        public PdfDocument(ILogger logger)
        {
            _logger = logger;
            StiLicense.Key = "YOUR_STIMULSOFT_LICENSE_KEY";
            StiOptions.Export.Pdf.AllowInvokeWindowsLibraries = true; 
            
            _report = new StiReport();
            _report.Load(Resource.PdfTemplate);
        }

        /// <summary>
        /// The trim runs first, so the serialized article already holds at most ten equipment
        /// entries, and the caller's article is changed in place. The report is disposed on both
        /// success and exception.
        /// </summary>
        public byte[] CreatePdf(PdfArticle article, PdfManufacturerInfo manufacturerInfo, string customFont, int langId)
        {
            try
            {
                EquipmentCheck(article);

                var translationsRepository = new TranslationsRepository();
                var articleRepository = new ArticleRepository();
                var manufacturerInfoRepository = new ManufacturerInfoRepository();

                string translationsJson = translationsRepository.GetTranslationsJson();
                string articleJson = articleRepository.GetArticleJson(article);
                string manufacturerInfoJson =
                    manufacturerInfoRepository.GetManufacturerInfoJson(manufacturerInfo);

                var fontFamily = GetFont(langId, customFont);

                LoadData(articleJson, translationsJson, manufacturerInfoJson, fontFamily);

                return CreateReportPdf();
            }
            finally
            {
                _report?.Dispose();
            }
        }

        /// <summary>
        /// Errors while building the PDF reach the caller. A failed file write is only logged, so
        /// the caller gets no sign that the file is missing.
        /// </summary>
        public void CreatePdfAndSaveToFile(PdfArticle article, PdfManufacturerInfo manufacturerInfo, string pdfFilePath, string customFont, int langId)
        {
            var pdf = CreatePdf(article, manufacturerInfo, customFont, langId);

            try
            {
                File.WriteAllBytes(pdfFilePath, pdf);
            }
            catch (Exception e)
            {
                _logger.Error(e, $"Can't save pdf file. {e.Message}");
            }
        }

        /// <summary>
        /// For example, with 12 entries index 9 is removed twice. The first nine entries stay
        /// unchanged, and the original twelfth becomes the tenth, which is then relabelled below.
        /// </summary>
        private void EquipmentCheck(PdfArticle article)
        {
            if (article.Equipment.Count <= 10) return;

            // With 11 entries, removing index 9 leaves 10 and the old eleventh becomes the last,
            // which is relabelled as an overflow marker. With 12 or more, index 9 is removed
            // repeatedly until ten remain.
            while (article.Equipment.Count > 10)
                article.Equipment.RemoveAt(9);
            article.Equipment.Last().Name = "...";
            article.Equipment.Last().TechnicalInfo = Translations.LuminaireHasMoreEquipment;
        }

        /// <summary>
        /// Render(false) lays out the pages, and the export then writes them into the memory
        /// stream. ToArray copies the bytes out before the using block disposes the stream.
        /// </summary>
        private byte[] CreateReportPdf()
        {
            using (var stream = new MemoryStream())
            {
                var settings = new StiPdfExportSettings()
                {
                    EmbeddedFonts = true,
                    UseUnicode = true,
                    ImageResolution = 300,
                    ImageQuality = 1
                };

                _report.Render(false);
                _report.ExportDocument(StiExportFormat.Pdf, stream, settings);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// A non-empty customFont always wins. Otherwise "Arial Unicode MS" is used when it is
        /// installed, and only when it is missing does langId choose the font. For example, 1042
        /// gives "Batang", while an unlisted id such as 1031 keeps "Arial".
        /// </summary>
        private string GetFont(int langId, string customFont)
        {
            if (!string.IsNullOrEmpty(customFont))
                return customFont;

            // The family name must match exactly, since the comparison is case-sensitive.
            var isFamilyInstalled = FontFamily.Families.Any(x => x.Name.Equals("Arial Unicode MS"));

            string fontFamily = "Arial";
            if (isFamilyInstalled)
            {
                fontFamily = "Arial Unicode MS";
            }
            else
            {
                switch (langId)
                {
                    case 1041:
                        fontFamily = "MS Mincho"; // Japan => J
                        break;
                    case 1028:
                    case 2052:
                        fontFamily = "Microsoft YaHei"; // China => C
                        break;
                    case 1042:
                        fontFamily = "Batang"; // Korea => K
                        break;
                    case 1049:
                        fontFamily = "DejaVu Sans"; // Russia
                        break;
                }
            }

            return fontFamily;
        }

        public void Dispose()
        {
            _report.Dispose();
        }
    }
}
