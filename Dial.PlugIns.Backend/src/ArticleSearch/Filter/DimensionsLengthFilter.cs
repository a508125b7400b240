/*
 * Matches an article when its length, multiplied by 1000 and rounded to an int, satisfies the
 * selected range, with a positive diameter used in place of the length.
 */
using Dial.PlugIns.Models.Filter;
using Dial.PlugInComponents.Model;
using Range = Dial.PlugIns.Models.Filter.Range;
namespace Dial.PlugIns.Backend.ArticleSearch.Filter;

public class DimensionsLengthFilter : IFilter
{
    private readonly Range _selectedRange;

    public DimensionsLengthFilter(Range selectedRange)
    {
        _selectedRange = selectedRange;
    }

    public bool IsMatch(Article article)
    {
        RangeFilter rangeFilter = new(_selectedRange);
        // For example, Diameter 0.2 and Length 0.5 compare 200, not 500.
        var length = article.Diameter > 0 ? article.Diameter : article.Length;
        return rangeFilter.IsMatch(Convert.ToInt32(length * 1000));
    }
}
