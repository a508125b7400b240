/*
 * Passes an article when the Value of any of its DCShape entries is among the selected shapes. A
 * selection that is null, empty, or made only of null or empty strings passes everything.
 */
using Dial.PlugInComponents.Model;
using System.Collections.Generic;
using System.Linq;

namespace Dial.PlugIns.Backend.ArticleSearch.Filter;

public class ShapeFilter : IFilter
{
    private readonly List<string> _selectedShapes;

    public ShapeFilter(List<string> selectedShapes)
    {
        _selectedShapes = selectedShapes;
    }

    public bool IsMatch(Article article)
    {
        if (_selectedShapes == null || !_selectedShapes.Any() || _selectedShapes.TrueForAll(string.IsNullOrEmpty))
        {
            return true;
        }

        return article.DCShape.Select(s => s.Value).Intersect(_selectedShapes).Any();
    }
}
