/*
 * Matches an article when any selected name equals the name of an element in the article's group
 * with this filter's number.
 */
using Dial.PlugInComponents.Model;
namespace Dial.PlugIns.Backend.ArticleSearch.Filter;

public class GroupFilter : IFilter
{
    private readonly string _group;
    private readonly List<string> _selectedGroups;

    public GroupFilter(List<string> selectedGroups, int groupNumber)
    {
        _selectedGroups = selectedGroups;
        // For example, group number 3 gives the dictionary key Group3.
        _group = $"Group{groupNumber}";
    }

    public bool IsMatch(Article article)
    {
        if (_selectedGroups == null || !_selectedGroups.Any() || _selectedGroups.TrueForAll(string.IsNullOrEmpty))
            return true;

        // Requires every article to be a BaseArticle; any other Article throws
        // InvalidCastException here.
        var groups = ((BaseArticle)article).Groups;

        // Once a selection exists, a missing group or a group with no elements rejects the
        // article.
        if (!groups.ContainsKey(_group))
            return false;

        if (!Enumerable.Any(groups[_group].Elements))
            return false;

        return _selectedGroups.Intersect(groups[_group].Elements
            .Select(e => e.Value.Name)).Any();
    }
}
