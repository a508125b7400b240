/*
 * Passes an article when one of its LumDistType strings is also in the selected list, matched
 * case-sensitively. A selection with no non-empty entry passes every article.
 */
using Dial.PlugInComponents.Model;
using System.Collections.Generic;
using System.Linq;

namespace Dial.PlugIns.Backend.ArticleSearch.Filter;

public class LumDistTypeFilter : IFilter
{
    private readonly List<string> _selectedLumDistTypes;

    public LumDistTypeFilter(List<string> selectedLumDistTypes)
    {
        _selectedLumDistTypes = selectedLumDistTypes;
    }

    public bool IsMatch(Article article)
    {
        if (_selectedLumDistTypes == null || !_selectedLumDistTypes.Any() || _selectedLumDistTypes.TrueForAll(string.IsNullOrEmpty))
        {
            return true;
        }

        // Intersect removes duplicates on both sides, so repeated entries do not change the
        // result.
        return article.LumDistType.Intersect(_selectedLumDistTypes).Any();
    }
}
