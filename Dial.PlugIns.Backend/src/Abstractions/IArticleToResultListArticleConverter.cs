using Dial.PlugInComponents.Model;
using Dial.PlugIns.Models;

namespace Dial.PlugIns.Backend.Abstractions.ArticleDetails
{
    /// <summary>
    /// Turns an article into the row the result list shows.
    /// </summary>
    public interface IArticleToResultListArticleConverter
    {
        ResultListArticle ConvertArticle(Article article);

        string GetCctOrPlaceholder(Article article);

        string GetDimensionsOrPlaceholder(Article article);
    }
}
