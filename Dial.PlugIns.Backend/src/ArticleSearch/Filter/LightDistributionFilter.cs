/*
 * Passes an article when the Value of any of its DCLightDistribution entries is in the selected
 * list. A selection that is null, empty, or made only of null or empty strings lets every article
 * through.
 */
using Dial.PlugInComponents.Model;
using System.Collections.Generic;
using System.Linq;

namespace Dial.PlugIns.Backend.ArticleSearch.Filter;

public class LightDistributionFilter : IFilter
{
    private readonly List<string> _selectedLightDistributions;

    public LightDistributionFilter(List<string> selectedLightDistributions)
    {
        _selectedLightDistributions = selectedLightDistributions;
    }

    public bool IsMatch(Article article)
    {
        if (_selectedLightDistributions == null || !_selectedLightDistributions.Any() || _selectedLightDistributions.TrueForAll(string.IsNullOrEmpty))
        {
            return true;
        }

        return article.DCLightDistribution.Select(dc => dc.Value).Intersect(_selectedLightDistributions).Any();
    }
}
