/*
 * Collects distinct DCLightDistribution values from articles that have at least one non-blank
 * entry, leaving out entries whose Id is 9; once an article qualifies, its blank entries pass
 * through as well.
 */
using Dial.PlugInComponents.Model;

namespace Dial.PlugIns.Backend.ArticleSearch.Queries.Article;

public class DcLightDistributionQuery : IQuery<string>
{
    public HashSet<string> Fetch(IEnumerable<PlugInComponents.Model.Article> dataContext)
    {
        return new HashSet<string>(
            dataContext.Where(article => article.DCLightDistribution.Exists(x => !string.IsNullOrWhiteSpace(x.Value)))
                .SelectMany(a => a.DCLightDistribution.Where(dc => dc.Id != 9)
                    .Select((dc => dc.Value)))
                .OrderBy(x => x));
    }
}
