/*
 * Collects the distinct TemperatureTo values of the given articles into a set of doubles, sorting
 * them before they are inserted.
 */
using Dial.PlugInComponents.Model;

namespace Dial.PlugIns.Backend.ArticleSearch.Queries.Article;

public class AmbientTemperatureMaxQuery : IQuery<double>
{
    public HashSet<double> Fetch(IEnumerable<PlugInComponents.Model.Article> dataContext)
    {
        return new HashSet<double>(
            dataContext
                .Select((article) => article.TemperatureTo)
                .OrderBy(x => x));
    }
}
