/*
 * Converts manufacturer details into one JSON record under the "Manufacturer" key, after first
 * merging the contact fields into a single multi-line text. GetManufacturerInfoJson calls
 * GetFormattedManufacturerInfo and wraps the serialized result in a one-element array.
 */
using System.Text;
using Newtonsoft.Json;
using PdfDocument.Model;

namespace PdfDocument.Repositories
{
    internal class ManufacturerInfoRepository
    {
        public string GetManufacturerInfoJson(PdfManufacturerInfo manufacturerInfo)
        {
            var formattedManufacturerInfo = GetFormattedManufacturerInfo(manufacturerInfo);

            string recordSeparator = "{\t\"Manufacturer\" : [";
            string footerSeparator = "]}";
            
            return recordSeparator
                   + JsonConvert.SerializeObject(formattedManufacturerInfo, Formatting.Indented)
                   + footerSeparator;
        }

        /// <summary>
        /// Fields that are null, empty or whitespace are skipped. The phone, and the mail and url
        /// pair, each start with a blank line, which splits the text into groups. For example, name
        /// "A" and phone "1" with nothing else yield the lines "A", "" and "1", each ending in
        /// Environment.NewLine. If the name and address are both missing, the text starts with that
        /// blank line.
        /// </summary>
        private PdfManufacturerInfoFormatted GetFormattedManufacturerInfo(PdfManufacturerInfo manufacturerInfo)
        {
            var contactInformation = new StringBuilder();
            
            if (!string.IsNullOrWhiteSpace(manufacturerInfo.ManufacturerName))
                contactInformation.AppendLine($"{manufacturerInfo.ManufacturerName}");
            
            if (!string.IsNullOrWhiteSpace(manufacturerInfo.ManufacturerAddress))
                contactInformation.AppendLine($"{manufacturerInfo.ManufacturerAddress}");

            if (!string.IsNullOrWhiteSpace(manufacturerInfo.ManufacturerPhone))
            {
                contactInformation.AppendLine($"");
                contactInformation.AppendLine($"{manufacturerInfo.ManufacturerPhone}");
            }

            // The blank separator is added only once when either the mail or the url is present.
            if (!string.IsNullOrWhiteSpace(manufacturerInfo.ManufacturerMail) || !string.IsNullOrWhiteSpace(manufacturerInfo.ManufacturerUrl))
            {
                contactInformation.AppendLine($"");
                if (!string.IsNullOrWhiteSpace(manufacturerInfo.ManufacturerMail)) 
                    contactInformation.AppendLine($"{manufacturerInfo.ManufacturerMail}");

                if (!string.IsNullOrWhiteSpace(manufacturerInfo.ManufacturerUrl))
                    contactInformation.AppendLine($"{manufacturerInfo.ManufacturerUrl}");
            }

            return new PdfManufacturerInfoFormatted
            {
                ContactInformation = contactInformation.ToString(),
                PdfLogo = manufacturerInfo.PdfLogo
            };
        }
    }
}
