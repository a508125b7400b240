/*
 * Matches an article when its width, multiplied by 1000 and rounded to an int, satisfies the
 * selected range, with a positive diameter used in place of the width.
 */
using Dial.PlugIns.Models.Filter;
using Dial.PlugInComponents.Model;
using Range = Dial.PlugIns.Models.Filter.Range;
namespace Dial.PlugIns.Backend.ArticleSearch.Filter;

public class DimensionsWidthFilter : IFilter
{
    private readonly Range _selectedRange;

    public DimensionsWidthFilter(Range selectedRange)
    {
        _selectedRange = selectedRange;
    }

    public bool IsMatch(Article article)
    {
        RangeFilter rangeFilter = new(_selectedRange);
        // For example, Diameter 0.3 and Width 0.6 compare 300, so round articles use the same
        // figure for length and width.
        var width = article.Diameter > 0 ? article.Diameter : article.Width;
        return rangeFilter.IsMatch(Convert.ToInt32(width * 1000));
    }
}
