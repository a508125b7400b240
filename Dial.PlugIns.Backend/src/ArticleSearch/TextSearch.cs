/*
 * Filters articles to those whose name, number or description contains the trimmed search text,
 * ignoring case. Null fields never match.
 */
using Dial.PlugIns.Backend.Abstractions.ArticleSearch;
using Dial.PlugInComponents.Model;

namespace Dial.PlugIns.Backend.ArticleSearch;

public class TextSearch : ITextSearch
{
    #region Methods

    public List<Article> SearchByText(List<Article> articles, string searchValue)
    {
        var preparedSearch = searchValue.Trim();
        // A search that trims to an empty string is contained in every non-null field. Such a
        // search returns each article that has at least one non-null name, number or description.
        return articles.Where(a => CheckArticleName(a.Name, preparedSearch) || CheckArticleNumber(a.Number, preparedSearch) || CheckArticleDescription(a.DescriptionText, preparedSearch)).ToList();
    }

    private static bool CheckArticleName(string name, string searchValue)
    {
        return name != null && name.ToLower().Contains(searchValue.ToLower());
    }

    private static bool CheckArticleNumber(string number, string searchValue)
    {
        return number != null && number.ToLower().Contains(searchValue.ToLower());
    }

    private static bool CheckArticleDescription(string description, string searchValue)
    {
        return description != null && description.ToLower().Contains(searchValue.ToLower());
    }

    #endregion
}
