/*
 * Collects the distinct installation widths of the given articles. Round cut-outs use their
 * installation diameter instead.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dial.PlugIns.Backend.ArticleSearch.Queries.Article.InstallationDimensions;

using Dial.PlugInComponents.Model;

public sealed class ArticleInstallationWidthQuery : IQuery<double>
{
    public HashSet<double> Fetch(IEnumerable<Article> dataContext)
    {
        return new HashSet<double>(dataContext.Where(a => a.InstallationWidth > 0 || a.InstallationDiameter > 0).Select(GetInstallationWidthOrDiameter));
    }

    /// <summary>
    /// A positive installation diameter wins, so InstallationDiameter 75 with InstallationWidth 50
    /// yields 75.
    /// </summary>
    private static double GetInstallationWidthOrDiameter(Article article)
    {
        if (article.InstallationDiameter > 0)
            return article.InstallationDiameter;
        return article.InstallationWidth;
    }
}
