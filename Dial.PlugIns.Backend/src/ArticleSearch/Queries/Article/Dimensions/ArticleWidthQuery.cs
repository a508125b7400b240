/*
 * Collects the distinct widths of the given articles. Round articles use their diameter instead of
 * a width.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dial.PlugIns.Backend.ArticleSearch.Queries.Article.Dimensions;

using Dial.PlugInComponents.Model;

public sealed class ArticleWidthQuery : IQuery<double>
{
    public HashSet<double> Fetch(IEnumerable<Article> dataContext)
    {
        return new HashSet<double>(dataContext.Where(a => a.Width > 0 || a.Diameter > 0).Select(GetWidthOrDiameter));
    }

    /// <summary>
    /// The diameter wins when it is positive, so Diameter 80 with Width 60 yields 80.
    /// </summary>
    private static double GetWidthOrDiameter(Article article)
    {
        if (article.Diameter > 0)
            return article.Diameter;
        return article.Width;
    }
}
