/*
 * Collects the distinct DCProtection values, sorted, from articles that have at least one
 * non-blank value.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dial.PlugIns.Backend.ArticleSearch.Queries.Article;

using Dial.PlugInComponents.Model;

public class IpQuery : IQuery<string>
{
    public HashSet<string> Fetch(IEnumerable<Article> dataContext)
    {
        // Once an article qualifies, all of its values are taken, including any blank ones.
        return new HashSet<string>(dataContext.Where(article => article.DCProtection.Exists(x => !string.IsNullOrWhiteSpace(x.Value))).SelectMany(article => article.DCProtection.Select(dc => dc.Value)).OrderBy(x => x));
    }
}
