/*
 * Flattens the Value of every Application entry across all articles into one set of distinct
 * strings, sorted before insertion, so repeats across articles collapse.
 */
using Dial.PlugInComponents.Model;

namespace Dial.PlugIns.Backend.ArticleSearch.Queries.Article;

public sealed class ApplicationQuery : IQuery<string>
{
    public HashSet<string> Fetch(IEnumerable<PlugInComponents.Model.Article> dataContext)
    {
        return new HashSet<string>(
            dataContext
                .SelectMany(article => article.Application.Select(a => a.Value))
                .OrderBy(x => x));
    }
}
