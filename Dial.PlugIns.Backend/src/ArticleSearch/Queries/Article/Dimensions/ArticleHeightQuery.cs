/*
 * Collects the distinct positive heights of the given articles. Zero and negative heights are left
 * out.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dial.PlugIns.Backend.ArticleSearch.Queries.Article.Dimensions;

using Dial.PlugInComponents.Model;

public sealed class ArticleHeightQuery : IQuery<double>
{
    public HashSet<double> Fetch(IEnumerable<Article> dataContext)
    {
        return new HashSet<double>(dataContext.Where(a => a.Height > 0).Select(a => a.Height));
    }
}
