/*
 * Collects the distinct positive installation depths of the given articles. Zero and negative
 * depths are left out.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dial.PlugIns.Backend.ArticleSearch.Queries.Article.InstallationDimensions;

using Dial.PlugInComponents.Model;

public sealed class ArticleInstallationDepthQuery : IQuery<double>
{
    public HashSet<double> Fetch(IEnumerable<Article> dataContext)
    {
        return new HashSet<double>(dataContext.Where(a => a.InstallationDepth > 0).Select(a => a.InstallationDepth));
    }
}
