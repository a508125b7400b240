/*
 * Wraps the indented article JSON in an object whose "root" key holds a one-element array, giving
 * {"root" : [ article ]} with a tab after the opening brace.
 */
using Newtonsoft.Json;
using PdfDocument.Model;

namespace PdfDocument.Repositories
{
    internal class ArticleRepository
    {
        public string GetArticleJson(PdfArticle article)
        {
            string recordSeparator = "{\t\"root\" : [";
            string footerSeparator = "]}";
            
            return recordSeparator
                   + JsonConvert.SerializeObject(article, Formatting.Indented)
                   + footerSeparator;
        }
    }
}
