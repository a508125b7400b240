/*
 * Collects the distinct LumDistType strings of all given articles, sorted before they go into the
 * set.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dial.PlugIns.Backend.ArticleSearch.Queries.Article;

using Dial.PlugInComponents.Model;

public class LumDistTypeQuery : IQuery<string>
{
    public HashSet<string> Fetch(IEnumerable<Article> dataContext)
    {
        return new HashSet<string>(dataContext.SelectMany(a => a.LumDistType).OrderBy(x => x));
    }
}
