/*
 * Collects the distinct ProductTypeName entries of all given articles, sorted before they go into
 * the set.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dial.PlugIns.Backend.ArticleSearch.Queries.Article;

using Dial.PlugInComponents.Model;

public class ProductTypeQuery : IQuery<string>
{
    public HashSet<string> Fetch(IEnumerable<Article> dataContext)
    {
        return new HashSet<string>(dataContext.SelectMany(a => a.ProductTypeName).OrderBy(x => x));
    }
}
