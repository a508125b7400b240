/*
 * Passes an article when one of its regions has exactly the selected name, case-sensitively. A
 * null or empty selection passes every article.
 */
using Dial.PlugInComponents.Model;
using System.Linq;

namespace Dial.PlugIns.Backend.ArticleSearch.Filter;

public class RegionFilter : IFilter
{
    private readonly string _selectedRegion;

    public RegionFilter(string selectedRegion)
    {
        _selectedRegion = selectedRegion;
    }

    public bool IsMatch(Article article)
    {
        return string.IsNullOrEmpty(_selectedRegion) || article.Regions.Select(r => r.Name).Contains(_selectedRegion);
    }
}
