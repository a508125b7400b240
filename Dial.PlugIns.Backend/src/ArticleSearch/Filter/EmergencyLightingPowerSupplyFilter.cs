/*
 * Matches an article when at least one of its emergency power supplies equals one of the selected
 * strings.
 */
using Dial.PlugInComponents.Model;
namespace Dial.PlugIns.Backend.ArticleSearch.Filter;

public class EmergencyLightingPowerSupplyFilter : IFilter
{
    private readonly List<string> _selectedPowerSupplies;

    public EmergencyLightingPowerSupplyFilter(List<string> selectedPowerSupplies)
    {
        _selectedPowerSupplies = selectedPowerSupplies;
    }

    public bool IsMatch(Article article)
    {
        // A null selection, an empty list or a list holding only null or empty strings lets every
        // article pass.
        if (_selectedPowerSupplies == null || !_selectedPowerSupplies.Any() ||
            _selectedPowerSupplies.TrueForAll(string.IsNullOrEmpty))
            return true;

        return article.EmergencyPowerSupply.Intersect(_selectedPowerSupplies).Any();
    }
}
