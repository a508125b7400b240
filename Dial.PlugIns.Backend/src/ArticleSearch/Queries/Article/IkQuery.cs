/*
 * Collects the distinct IK ratings of the given articles with the "ik" prefix stripped. Blank
 * ratings are skipped.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dial.PlugIns.Backend.ArticleSearch.Queries.Article;

using Dial.PlugInComponents.Model;

public class IkQuery : IQuery<string>
{
    public HashSet<string> Fetch(IEnumerable<Article> dataContext)
    {
        // Lower-casing comes before Replace, so "IK08" becomes "08". Every "ik" occurrence is
        // removed.
        return new HashSet<string>(dataContext.Where(article => !string.IsNullOrWhiteSpace(article.IkRating))
                                              .Select(article => article.IkRating.ToLower().Replace("ik", ""))
                                              .OrderBy(x => x));
    }
}
