/*
 * Gathers the distinct positive Power values of the articles; articles with zero or negative power
 * are dropped before sorting.
 */
using Dial.PlugInComponents.Model;

namespace Dial.PlugIns.Backend.ArticleSearch.Queries.Article;

public class ArticlePowerQuery : IQuery<double>
{
    public HashSet<double> Fetch(IEnumerable<PlugInComponents.Model.Article> dataContext)
    {
        return new HashSet<double>(
            dataContext.Where(a => a.Power > 0).Select((article) => article.Power)
                .OrderBy(x => x));
    }
}
