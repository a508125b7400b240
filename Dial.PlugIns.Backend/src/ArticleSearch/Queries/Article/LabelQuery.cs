/*
 * Collects the distinct LSLabel values of all given articles, sorted before they go into the set.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dial.PlugIns.Backend.ArticleSearch.Queries.Article;

using Dial.PlugInComponents.Model;

public class LabelQuery : IQuery<string>
{
    public HashSet<string> Fetch(IEnumerable<Article> dataContext)
    {
        return new HashSet<string>(dataContext.SelectMany(a => a.LSLabel.Select(l => l.Value)).OrderBy(x => x));
    }
}
