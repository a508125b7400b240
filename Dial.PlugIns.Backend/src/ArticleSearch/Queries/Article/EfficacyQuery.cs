/*
 * Builds a distinct set of flux-to-power ratios, one per article where both values are positive,
 * which also keeps the divisor off zero; flux 1200 over power 10 gives 120.
 */
using Dial.PlugInComponents.Model;

namespace Dial.PlugIns.Backend.ArticleSearch.Queries.Article;

public class EfficacyQuery : IQuery<double>
{
    public HashSet<double> Fetch(IEnumerable<PlugInComponents.Model.Article> dataContext)
    {
        return new HashSet<double>(
            dataContext.Where(a => a.Power > 0 && a.Flux > 0).Select((article) => article.Flux / article.Power)
                .OrderBy(x => x));
    }
}
