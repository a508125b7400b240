/*
 * Matches an article when its installation width, multiplied by 1000 and rounded to an int,
 * satisfies the selected range, with a positive installation diameter taking its place.
 */
using Dial.PlugIns.Models.Filter;
using Dial.PlugInComponents.Model;
using Range = Dial.PlugIns.Models.Filter.Range;
namespace Dial.PlugIns.Backend.ArticleSearch.Filter;

public class InstallationWidthFilter : IFilter
{
    private readonly Range _selectedRange;

    public InstallationWidthFilter(Range selectedRange)
    {
        _selectedRange = selectedRange;
    }

    public bool IsMatch(Article article)
    {
        RangeFilter rangeFilter = new(_selectedRange);
        // Here `length` holds the width or the diameter, chosen the same way as in
        // InstallationLengthFilter.
        var length = article.InstallationDiameter > 0 ? article.InstallationDiameter : article.InstallationWidth;
        return rangeFilter.IsMatch(Convert.ToInt32(length * 1000));
    }
}
