/*
 * Gathers the distinct positive Flux values of the articles; articles with zero or negative flux
 * are dropped before sorting.
 */
using Dial.PlugInComponents.Model;

namespace Dial.PlugIns.Backend.ArticleSearch.Queries.Article;

public class ArticleFluxQuery : IQuery<double>
{
    public HashSet<double> Fetch(IEnumerable<PlugInComponents.Model.Article> dataContext)
    {
        return new HashSet<double>(
            dataContext.Where(a => a.Flux > 0).Select((article) => article.Flux)
                .OrderBy(x => x));
    }
}
