/*
 * Passes an article when any of its mounting entries has a MountingType in the selected list. A
 * selection that is null, empty, or made only of null or empty strings matches everything.
 */
using Dial.PlugInComponents.Model;
using System.Collections.Generic;
using System.Linq;

namespace Dial.PlugIns.Backend.ArticleSearch.Filter;

public class MountingTypeFilter : IFilter
{
    private readonly List<string> _selectedMountingTypes;

    public MountingTypeFilter(List<string> selectedMountingTypes)
    {
        _selectedMountingTypes = selectedMountingTypes;
    }

    public bool IsMatch(Article article)
    {
        if (_selectedMountingTypes == null || !_selectedMountingTypes.Any() || _selectedMountingTypes.TrueForAll(string.IsNullOrEmpty))
        {
            return true;
        }

        return article.MountingTypes.Select(m => m.MountingType).Intersect(_selectedMountingTypes).Any();
    }
}
