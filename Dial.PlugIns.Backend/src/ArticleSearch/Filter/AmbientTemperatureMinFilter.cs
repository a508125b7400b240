/*
 * Keeps an article only when its lower temperature limit is at or below the lowest selected
 * temperature. A null or empty selection lets every article through.
 */
using System.Collections.Generic;
using System.Linq;
using Dial.PlugInComponents.Model;

namespace Dial.PlugIns.Backend.ArticleSearch.Filter;

public class AmbientTemperatureMinFilter : IFilter
{
    private readonly List<double> _selectedTemperatures;

    public AmbientTemperatureMinFilter(List<double> selectedTemperatures)
    {
        _selectedTemperatures = selectedTemperatures;
    }
    public bool IsMatch(Article article)
    {
        if (_selectedTemperatures == null || !_selectedTemperatures.Any())
            return true;
        // With selections -10 and 5 the bound is -10, so TemperatureFrom -20 matches and 0 does
        // not.
        return article.TemperatureFrom <= _selectedTemperatures.Min();
    }
}
