/*
 * Matches an article when the emergency-lighting property that EmergencyLightingPropertyDetector
 * derives for it is one of the selected options.
 */
using Dial.PlugIns.Models.Enums;
using Dial.PlugIns.Models.Filter;
using Dial.PlugInComponents.Model;
namespace Dial.PlugIns.Backend.ArticleSearch.Filter;

public class EmergencyLightingFilter : IFilter
{
    private readonly List<EmergencyLightingProperty> _selectedEmergencyLightingOptions;

    public EmergencyLightingFilter(List<EmergencyLightingProperty> selectedEmergencyLightingOptions)
    {
        _selectedEmergencyLightingOptions = selectedEmergencyLightingOptions;
    }

    public bool IsMatch(Article article)
    {
        // A null or empty selection means no restriction, so every article passes.
        if (_selectedEmergencyLightingOptions == null || !_selectedEmergencyLightingOptions.Any())
            return true;

        // Exactly one property is derived per article, so a match needs that single value to be in
        // the list.
        return _selectedEmergencyLightingOptions.Contains(EmergencyLightingPropertyDetector.GetEmergencyLightingProperty(article));
    }
}
