/*
 * Matches an article when any lamp's power or any module's total load passes a RangeFilter check
 * against the selected range.
 */
using Dial.PlugInComponents.Model;
using Dial.PlugIns.Models.Filter;

namespace Dial.PlugIns.Backend.ArticleSearch.Filter;

public class LampPowerFilter : IFilter
{
    private readonly Range<double> _selectedRange;

    public LampPowerFilter(Range<double> selectedRange)
    {
        _selectedRange = selectedRange;
    }

    public bool IsMatch(Article article)
    {
        var rangeFilter = new RangeFilter(_selectedRange);

        // Lamps are checked first. An article with no lamps and no modules never matches, even
        // when the range is unset.
        if (article.Lamps.Exists(l => rangeFilter.IsMatch(l.Power)))
        {
            return true;
        }

        return article.Modules.Exists(m => rangeFilter.IsMatch(m.TotalLoad));
    }
}
