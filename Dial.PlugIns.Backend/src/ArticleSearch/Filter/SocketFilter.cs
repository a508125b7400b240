/*
 * Passes an article when any lamp's socket string is among the selected sockets, compared
 * case-sensitively. With no non-empty socket selected, every article passes.
 */
using Dial.PlugInComponents.Model;
using System.Collections.Generic;
using System.Linq;

namespace Dial.PlugIns.Backend.ArticleSearch.Filter;

public class SocketFilter : IFilter
{
    private readonly List<string> _selectedSockets;

    public SocketFilter(List<string> selectedSockets)
    {
        _selectedSockets = selectedSockets;
    }

    public bool IsMatch(Article article)
    {
        if (_selectedSockets == null || !_selectedSockets.Any() || _selectedSockets.TrueForAll(string.IsNullOrEmpty))
        {
            return true;
        }

        return article.Lamps.Select(l => l.Socket).Intersect(_selectedSockets).Any();
    }
}
