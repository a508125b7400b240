/*
 * Passes an article when any of its ProductTypeName strings is also selected. A selection without
 * a single non-empty entry passes all articles.
 */
using Dial.PlugInComponents.Model;
using System.Collections.Generic;
using System.Linq;

namespace Dial.PlugIns.Backend.ArticleSearch.Filter;

public class ProductTypeFilter : IFilter
{
    private readonly List<string> _selectedProductTypes;

    public ProductTypeFilter(List<string> selectedProductTypes)
    {
        _selectedProductTypes = selectedProductTypes;
    }

    public bool IsMatch(Article article)
    {
        // A list such as ["", "X"] is not all-empty, so it still filters on "X", and also on the
        // empty string.
        if (_selectedProductTypes == null || !_selectedProductTypes.Any() || _selectedProductTypes.TrueForAll(string.IsNullOrEmpty))
        {
            return true;
        }

        return article.ProductTypeName.Intersect(_selectedProductTypes).Any();
    }
}
