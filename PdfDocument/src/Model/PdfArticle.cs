/*
 * Holds one article's data, which ArticleRepository serializes with Newtonsoft.Json so that each
 * property name becomes a key in the report's "root" record.
 */
using System.Collections.Generic;

namespace PdfDocument.Model
{
    public class PdfArticle
    {
        public string Name { get; set; }
        public string Number { get; set; }
        public string Description { get; set; }
        public string MountigType { get; set; }
        public string Group1 { get; set; }
        public string Group2 { get; set; }
        public string IP { get; set; }
        public string IK { get; set; }
        public string Dimensions { get; set; }
        public string ArticlePicture { get; set; }
        public string Ldc { get; set; }
        public List<PdfEquipment> Equipment { get; set; }

        /// <summary>
        /// Starts Equipment as an empty list so that the equipment count check in PdfDocument works
        /// on a freshly built article.
        /// </summary>
        public PdfArticle()
        {
            Equipment = new List<PdfEquipment>();
        }
    }
}
