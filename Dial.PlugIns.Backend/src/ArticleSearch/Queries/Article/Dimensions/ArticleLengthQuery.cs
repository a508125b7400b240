/*
 * Collects the distinct lengths of the given articles. Round articles use their diameter instead
 * of a length.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dial.PlugIns.Backend.ArticleSearch.Queries.Article.Dimensions;

using Dial.PlugInComponents.Model;

public sealed class ArticleLengthQuery : IQuery <double>
{
    public HashSet<double> Fetch(IEnumerable<Article> dataContext)
    {
        return new HashSet<double>(dataContext.Where(a => a.Length > 0 || a.Diameter > 0).Select(GetLengthOrDiameter));
    }

    /// <summary>
    /// The diameter wins when it is positive, so Diameter 80 with Length 120 yields 80.
    /// </summary>
    private static double GetLengthOrDiameter(Article article)
    {
        if (article.Diameter > 0)
            return article.Diameter;
        return article.Length;
    }
}
