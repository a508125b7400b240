/*
 * Keeps an article only when its upper temperature limit reaches the highest selected temperature.
 * A null or empty selection lets every article through.
 */
using System.Collections.Generic;
using System.Linq;
using Dial.PlugInComponents.Model;

namespace Dial.PlugIns.Backend.ArticleSearch.Filter;

public class AmbientTemperatureMaxFilter :IFilter
{
    private readonly List<double> _selectedTemperatures;

    public AmbientTemperatureMaxFilter(List<double> selectedTemperatures)
    {
        _selectedTemperatures = selectedTemperatures;
    }
    public bool IsMatch(Article article)
    {
        if (_selectedTemperatures == null || !_selectedTemperatures.Any())
            return true;
        // With selections 25 and 35 the bound is 35, so TemperatureTo 40 matches and 30 does not.
        return article.TemperatureTo >= _selectedTemperatures.Max();
    }
}
