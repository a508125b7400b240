/*
 * Flattens every article's EmergencyPowerSupply strings into one set of distinct values, sorted
 * before insertion and with no filtering of blank entries.
 */
using Dial.PlugInComponents.Model;

namespace Dial.PlugIns.Backend.ArticleSearch.Queries.Article;

public class EmergencyLightingPowerSupplyQuery : IQuery<string>
{
    public HashSet<string> Fetch(IEnumerable<PlugInComponents.Model.Article> dataContext)
    {
        return new HashSet<string>(
            dataContext.SelectMany(a => a.EmergencyPowerSupply)
                .OrderBy(x => x));
    }
}
