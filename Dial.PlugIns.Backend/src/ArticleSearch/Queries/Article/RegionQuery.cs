/*
 * Collects the distinct region names across all given articles, sorted before they go into the
 * set.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dial.PlugIns.Backend.ArticleSearch.Queries.Article;

using Dial.PlugInComponents.Model;

public sealed class RegionQuery : IQuery<string>
{
    public HashSet<string> Fetch(IEnumerable<Article> dataContext)
    {
        return new HashSet<string>(dataContext.SelectMany(article => article.Regions.Select(region => region.Name)).OrderBy(x => x));
    }
}
