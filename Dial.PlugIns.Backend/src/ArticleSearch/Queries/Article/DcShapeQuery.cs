/*
 * Collects distinct DCShape values from articles that have at least one non-blank entry; every
 * entry of a qualifying article is taken, blank ones included.
 */
namespace Dial.PlugIns.Backend.ArticleSearch.Queries.Article;

public class DcShapeQuery : IQuery<string>
{
    public HashSet<string> Fetch(IEnumerable<PlugInComponents.Model.Article> dataContext)
    {
        return new HashSet<string>(
            dataContext.Where(article => article.DCShape.Exists(x => !string.IsNullOrWhiteSpace(x.Value)))
                .SelectMany(a => a.DCShape.Select((dc =>dc.Value)))
                .OrderBy(x => x));
    }
}
