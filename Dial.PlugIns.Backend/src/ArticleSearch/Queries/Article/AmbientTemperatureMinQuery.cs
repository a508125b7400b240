/*
 * Collects the distinct TemperatureFrom values of the given articles into a set of doubles,
 * sorting them before they are inserted.
 */
using Dial.PlugInComponents.Model;

namespace Dial.PlugIns.Backend.ArticleSearch.Queries.Article;

public class AmbientTemperatureMinQuery : IQuery<double>
{
    public HashSet<double> Fetch(IEnumerable<PlugInComponents.Model.Article> dataContext)
    {
        return new HashSet<double>(
            dataContext
                .Select((article) => article.TemperatureFrom)
                .OrderBy(x => x));
    }
}
