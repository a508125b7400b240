/*
 * Generic query over supplied articles whose results come back as a HashSet, so duplicates
 * collapse.
 */
using Dial.PlugInComponents.Model;

namespace Dial.PlugIns.Backend.ArticleSearch.Queries;

public interface IQuery<TResult>
{
    HashSet<TResult> Fetch(IEnumerable<Dial.PlugInComponents.Model.Article> dataContext);
}
