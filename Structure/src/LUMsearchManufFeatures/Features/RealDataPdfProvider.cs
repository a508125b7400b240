namespace Structure.LUMsearchManufFeatures.Features
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Structure.LUMsearchManufFeatures.Container;

    /// <summary>
    /// This data provider reads all implemented information for one ore more pdfs
    /// thus it accesses the database table File (all files belnging to a certain technical article).
    /// It's a real data provider.
    /// 
    /// For further descriptions, please read the comment of the interface this class implements.
    /// </summary>
    [Serializable]
    public class RealDataPdfProvider : IPdfProvider, IFeatureDataProvider
    {
        /// <summary>
        /// Groups files of subtype 61 into one AdditionalPDF per type, with one file per language
        /// ID. The first file for a language wins.
        /// </summary>
        public List<AdditionalPDF> GetPdfs(Article articleReference)
        {
            try
            {
                var pdfs = new List<AdditionalPDF>();

                foreach (File pdf in articleReference.Files)
                {
                    if (pdf.NodeSubType == 61)
                    {
                        // The type number comes from the internal name with "LUMsearchPDF"
                        // removed. A name that does not yield a number throws, and the whole
                        // result becomes an empty list.
                        string temp = pdf.InternalName.Replace("LUMsearchPDF", string.Empty);
                        int pdfType = Convert.ToInt32(temp);
                        var additonalPdf = new AdditionalPDF();
                        var firstOrDefault =
                         pdfs.Where((tempAdditionalPdf) => { return (int)tempAdditionalPdf.LUMsearchManufFeatureAdditionalPDFType == pdfType; }).FirstOrDefault();
                        if (firstOrDefault != null)
                        {
                            additonalPdf = firstOrDefault;
                        }

                        additonalPdf.LUMsearchManufFeatureAdditionalPDFType = (StructureEnums.LUMsearchManufFeatureAddtionalPDFTypes)pdfType;
                        if (!additonalPdf.Files.ContainsKey(pdf.LanguageID.ToString()))
                        {
                            additonalPdf.Files.Add(pdf.LanguageID.ToString(), pdf);
                        }

                        // The entry is added only once; later files of the same type update the
                        // object already in the list.
                        if (!pdfs.Contains(additonalPdf))
                        {
                            pdfs.Add(additonalPdf);
                        }
                    }
                }

                return pdfs;
            }
            catch
            {
            }

            return new List<AdditionalPDF>();
        }
    }
}
