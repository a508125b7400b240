/*
 * Lists the element names of one numbered group across articles. Elements are ordered by SortNo
 * and then Name, and duplicate names are dropped.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dial.PlugIns.Backend.ArticleSearch.Queries.Article;
using Dial.PlugInComponents.Model;

public class GroupNameQuery : IQuery<string>
{
    private readonly string _groupIdentifyer;

    public GroupNameQuery(int groupNumber)
    {
        // Group number 3 gives the dictionary key "Group3".
        _groupIdentifyer = $"Group{groupNumber}";
    }

    private IEnumerable<string> GetGroupElements(List<Article> articles)
    {
        // Only articles that contain the key are read, since indexing Groups with a missing key is
        // avoided by the Where.
        if (articles.Exists(a => a.Groups.ContainsKey(_groupIdentifyer)))
            return articles.Where(a => a.Groups.ContainsKey(_groupIdentifyer)).SelectMany(a => a.Groups[_groupIdentifyer].Elements.Values).OrderBy(x => x.SortNo).ThenBy(x => x.Name).Select(e => e.Name);
        return [];
    }

    public HashSet<string> Fetch(IEnumerable<Article> dataContext)
    {
        // A name used by several articles appears once.
        return new HashSet<string>(GetGroupElements(dataContext.ToList()));
    }
}
