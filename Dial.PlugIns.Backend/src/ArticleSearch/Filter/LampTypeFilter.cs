/*
 * Passes an article when any of its lamps' type codes is in the selected list; if nothing usable
 * is selected, every article passes.
 */
using Dial.PlugInComponents.Model;
using System.Collections.Generic;
using System.Linq;

namespace Dial.PlugIns.Backend.ArticleSearch.Filter;

public class LampTypeFilter : IFilter
{
    private readonly List<string> _selectedLampTypes;

    public LampTypeFilter(List<string> selectedLampTypes)
    {
        _selectedLampTypes = selectedLampTypes;
    }

    public bool IsMatch(Article article)
    {
        if (_selectedLampTypes == null || !_selectedLampTypes.Any() || _selectedLampTypes.TrueForAll(string.IsNullOrEmpty))
        {
            return true;
        }

        // Intersect uses default string equality, so the match is exact and case-sensitive.
        return article.Lamps.Select(l => l.DCLampType).Intersect(_selectedLampTypes).Any();
    }
}
