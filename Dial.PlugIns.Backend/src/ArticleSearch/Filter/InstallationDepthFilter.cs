/*
 * Matches an article when its installation depth, multiplied by 1000 and rounded to an int,
 * satisfies the selected range through RangeFilter.
 */
using Dial.PlugIns.Models.Filter;
using Dial.PlugInComponents.Model;
using Range = Dial.PlugIns.Models.Filter.Range;
namespace Dial.PlugIns.Backend.ArticleSearch.Filter;

public class InstallationDepthFilter : IFilter
{
    private readonly Range _selectedRange;

    public InstallationDepthFilter(Range selectedRange)
    {
        _selectedRange = selectedRange;
    }

    public bool IsMatch(Article article)
    {
        RangeFilter rangeFilter = new(_selectedRange);
        // Convert.ToInt32 throws OverflowException when the scaled value lies outside the int
        // range.
        return rangeFilter.IsMatch(Convert.ToInt32(article.InstallationDepth * 1000));
    }
}
