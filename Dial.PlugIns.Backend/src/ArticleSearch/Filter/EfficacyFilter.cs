/*
 * Matches an article when its flux divided by its power lies in the selected range.
 */
using Dial.PlugIns.Models.Filter;
using Dial.PlugInComponents.Model;
namespace Dial.PlugIns.Backend.ArticleSearch.Filter;

public class EfficacyFilter : IFilter
{
    private readonly Range<double> _selectedRange;

    public EfficacyFilter(Range<double> selectedRange)
    {
        _selectedRange = selectedRange;
    }

    public bool IsMatch(Article article)
    {
        // Zero flux or zero power never matches, which also keeps division by zero out; for
        // example, flux 3000 over power 25 gives 120.
        if (article.Flux == 0 || article.Power == 0)
            return false;

        RangeFilter rangeFilter = new(_selectedRange);
        return rangeFilter.IsMatch(article.Flux / article.Power);
    }
}
