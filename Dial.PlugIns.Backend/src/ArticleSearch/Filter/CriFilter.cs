/*
 * Keeps articles where some lamp, direct or in a module channel, has a colour index of at least
 * the selected minimum.
 */
using System.Linq;
using Dial.PlugInComponents.Model;

namespace Dial.PlugIns.Backend.ArticleSearch.Filter;

public class CriFilter : IFilter
{
    private readonly int _selectedMinCri;

    public CriFilter(int selectedMinCri)
        => _selectedMinCri = selectedMinCri;
    
    public bool IsMatch(Article article)
    {
        // There is no empty-selection shortcut. An article with no lamps and no channels never
        // matches, even when the minimum is 0.
        if (article.Lamps.Exists(l => l.ColorIndex >= _selectedMinCri)) return true;
        if (article.Modules.SelectMany(m => m.Channels).Any(c => c.Lamp.ColorIndex >= _selectedMinCri)) return true;
        return false;
    }
}
