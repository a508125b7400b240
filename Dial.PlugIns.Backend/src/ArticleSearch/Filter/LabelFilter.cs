/*
 * Matches an article only when every selected label is among its LSLabel values, unlike the
 * filters that accept any single overlap.
 */
using Dial.PlugInComponents.Model;
namespace Dial.PlugIns.Backend.ArticleSearch.Filter;

public class LabelFilter : IFilter
{
    private readonly List<string> _selectedLabels;

    public LabelFilter(List<string> selectedLabels)
    {
        _selectedLabels = selectedLabels;
    }

    public bool IsMatch(Article article)
    {
        // Once any entry is non-empty, each empty entry must also appear among the article's
        // labels.
        if (_selectedLabels == null || !_selectedLabels.Any() ||
            _selectedLabels.TrueForAll(string.IsNullOrEmpty))
            return true;

        return _selectedLabels.TrueForAll(x => article.LSLabel.Select(l => l.Value).Contains(x));
    }
}
