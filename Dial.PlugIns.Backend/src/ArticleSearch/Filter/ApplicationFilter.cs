/*
 * Keeps articles that share at least one application value with the user's selection, and passes
 * everything when nothing usable is selected.
 */
using System.Collections.Generic;
using System.Linq;
using Dial.PlugInComponents.Model;

namespace Dial.PlugIns.Backend.ArticleSearch.Filter;

public class ApplicationFilter : IFilter
{
    private List<string> _selectedApplications;

    public ApplicationFilter(List<string> selectedApplications)
    {
        _selectedApplications = selectedApplications;
    }

    public bool IsMatch(Article article)
    {
        // A list holding only null or empty strings counts as no selection.
        if (_selectedApplications == null || !_selectedApplications.Any() || _selectedApplications.TrueForAll(string.IsNullOrEmpty))
            return true;
        // Values are compared as exact strings, and a single shared value is enough.
        return article.Application.Select(a => a.Value).Intersect(_selectedApplications).Any();
    }
}
