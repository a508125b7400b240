/*
 * Collects the distinct mounting type names across all given articles, sorted before they go into
 * the set.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dial.PlugIns.Backend.ArticleSearch.Queries.Article;

using Dial.PlugInComponents.Model;

public class MountingTypesQuery : IQuery<string>
{
    public HashSet<string> Fetch(IEnumerable<Article> dataContext)
    {
        return new HashSet<string>(dataContext.SelectMany(article => article.MountingTypes.Select(mt => mt.MountingType)).OrderBy(x => x));
    }
}
