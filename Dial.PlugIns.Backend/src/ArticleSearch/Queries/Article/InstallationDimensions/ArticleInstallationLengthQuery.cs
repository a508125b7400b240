/*
 * Collects the distinct installation lengths of the given articles. Round cut-outs use their
 * installation diameter instead.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dial.PlugIns.Backend.ArticleSearch.Queries.Article.InstallationDimensions;

using Dial.PlugInComponents.Model;

public sealed class ArticleInstallationLengthQuery : IQuery<double>
{
    public HashSet<double> Fetch(IEnumerable<Article> dataContext)
    {
        return new HashSet<double>(dataContext.Where(a => a.InstallationLength > 0  || a.InstallationDiameter > 0).Select(GetInstallationLengthOrDiameter));
    }

    /// <summary>
    /// A positive installation diameter wins, so InstallationDiameter 75 with InstallationLength
    /// 100 yields 75.
    /// </summary>
    private static double GetInstallationLengthOrDiameter(Article article)
    {
        if (article.InstallationDiameter > 0)
            return article.InstallationDiameter;
        return article.InstallationLength;
    }
}
