/*
 * Hands the article's Power value to a new RangeFilter built from the selected range. A null
 * range, or one with both bounds at 0, passes every article.
 */
using Dial.PlugInComponents.Model;
using Dial.PlugIns.Models.Filter;

namespace Dial.PlugIns.Backend.ArticleSearch.Filter;

public class TotalPowerFilter : IFilter
{
    private readonly Range<double> _selectedRange;

    public TotalPowerFilter(Range<double> selectedRange)
    {
        _selectedRange = selectedRange;
    }

    public bool IsMatch(Article article)
    {
        var rangeFilter = new RangeFilter(_selectedRange);

        return rangeFilter.IsMatch(article.Power);
    }
}
