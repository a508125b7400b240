/*
 * Matches an article when its height, multiplied by 1000 and rounded to a whole number, satisfies
 * the selected range through RangeFilter.
 */
using Dial.PlugIns.Models.Filter;
using Dial.PlugInComponents.Model;
using Range = Dial.PlugIns.Models.Filter.Range;
namespace Dial.PlugIns.Backend.ArticleSearch.Filter;

public class DimensionsHeightFilter : IFilter
{
    private readonly Range _selectedRange;

    public DimensionsHeightFilter(Range selectedRange)
    {
        _selectedRange = selectedRange;
    }

    public bool IsMatch(Article article)
    {
        RangeFilter rangeFilter = new(_selectedRange);
        // For example, a height of 0.1234 becomes 123.4, which Convert.ToInt32 rounds to 123.
        return rangeFilter.IsMatch(Convert.ToInt32(article.Height * 1000));
    }
}
