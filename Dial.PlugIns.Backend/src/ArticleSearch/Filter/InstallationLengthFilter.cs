/*
 * Matches an article when its installation length, multiplied by 1000 and rounded to an int,
 * satisfies the selected range, with a positive installation diameter taking its place.
 */
using Dial.PlugIns.Models.Filter;
using Dial.PlugInComponents.Model;
using Range = Dial.PlugIns.Models.Filter.Range;
namespace Dial.PlugIns.Backend.ArticleSearch.Filter;

public class InstallationLengthFilter : IFilter
{
    private readonly Range _selectedRange;

    public InstallationLengthFilter(Range selectedRange)
    {
        _selectedRange = selectedRange;
    }

    public bool IsMatch(Article article)
    {
        RangeFilter rangeFilter = new(_selectedRange);
        // For example, InstallationDiameter 0.15 wins over any length and compares as 150.
        var length = article.InstallationDiameter > 0 ? article.InstallationDiameter : article.InstallationLength;
        return rangeFilter.IsMatch(Convert.ToInt32(length * 1000));
    }
}
