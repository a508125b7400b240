/*
 * Keeps articles with at least one lamp whose colour temperature maps to a selected light colour.
 * It checks the article's own lamps first, then the lamps behind each module channel. A null or
 * empty selection matches everything.
 */
using System.Collections.Generic;
using System.Linq;
using Dial.PlugInComponents.Model;
using Dial.PlugIns.Models.Enums;

namespace Dial.PlugIns.Backend.ArticleSearch.Filter;

public class CalculatedLightColourFilter : IFilter
{
    private readonly List<CalculatedLightColour> _selectedLightColors;
    public CalculatedLightColourFilter(List<CalculatedLightColour> selectedLightColors)
    {
        _selectedLightColors = selectedLightColors;
    }
    public bool IsMatch(Article article)
    {
        if (_selectedLightColors == null || !_selectedLightColors.Any())
            return true;
        // Each lamp's ColorTemperature is converted by LightColorDetector before it is compared
        // with the selected colours.
        if (article.Lamps.Select(l => LightColorDetector.GetLightColor(l.ColorTemperature)).Intersect(_selectedLightColors).Any()) return true;
        // This runs only when no direct lamp matched. It flattens every channel of every module
        // into its lamp's colour.
        if (article.Modules.SelectMany(m => m.Channels.Select(l => LightColorDetector.GetLightColor(l.Lamp.ColorTemperature))).Intersect(_selectedLightColors).Any()) return true;
        return false;
    }
}
