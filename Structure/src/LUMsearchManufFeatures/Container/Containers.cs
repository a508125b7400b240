namespace Structure.LUMsearchManufFeatures.Container
{
    using System.Collections.Generic;

    using StructureEnums;

    /// <summary>
    /// An application with its texts keyed by language ("en" holds the base text) and its picture.
    /// </summary>
    public class Application
    {
        public Dictionary<string, string> Name { get; set; }

        public Dictionary<string, string> Description { get; set; }

        public File Image { get; set; }
    }

    /// <summary>
    /// The PDF files of one type, keyed by language id.
    /// </summary>
    public class AdditionalPDF
    {
        public LUMsearchManufFeatureAddtionalPDFTypes LUMsearchManufFeatureAdditionalPDFType { get; set; }

        public Dictionary<string, File> Files { get; set; } = new Dictionary<string, File>();
    }
}
