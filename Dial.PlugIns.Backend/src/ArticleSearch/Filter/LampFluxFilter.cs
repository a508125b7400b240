/*
 * Matches an article when a single lamp's flux lies in the selected range or, failing that, when
 * its strongest module's summed channel flux reaches the range minimum.
 */
using Dial.PlugIns.Models.Filter;
using Dial.PlugInComponents.Model;
namespace Dial.PlugIns.Backend.ArticleSearch.Filter;

public class LampFluxFilter : IFilter
{
    private readonly Range<double> _selectedRange;

    public LampFluxFilter(Range<double> selectedRange)
    {
        _selectedRange = selectedRange;
    }

    public bool IsMatch(Article article)
    {
        if (_selectedRange is null or { Min: 0, Max: 0 })
            return true;

        var rangeFilter = new RangeFilter(_selectedRange);
        if (article.Lamps.Exists(l => rangeFilter.IsMatch(l.Flux)))
        {
            return true;
        }

        // check if a module arrangement exists and the max flux of the module arrangement reaches the minimum of the range
        if (article.Modules.Any())
        {
            double maxFluxOfModules = GetMaxFluxOfModules(article);
            // Only the lower bound is checked here: with a range of 2000 to 4000, modules summing
            // 3000 and 1500 give 3000, so the article passes.
            if (!(maxFluxOfModules < _selectedRange.Min))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Max would throw on an empty sequence, which is why the Modules.Any check runs before this
    /// call.
    /// </summary>
    private static double GetMaxFluxOfModules(Article article)
    {
        return article.Modules.Select(m => m.Channels.Sum(c => c.Lamp.Flux)).Max();
    }
}
