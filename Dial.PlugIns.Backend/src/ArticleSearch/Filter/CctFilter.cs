/*
 * Keeps articles with a lamp colour temperature inside a selected range. The constructor records
 * the smallest and largest CCT across the whole article list. A selection equal to that full span
 * is treated as no filter. Lamps on the article itself and lamps on module channels are both
 * checked.
 */
using System.Collections.Generic;
using System.Linq;
using Dial.PlugInComponents.Model;
using Dial.PlugIns.Backend.ArticleSearch.Queries.Lamp;
using Dial.PlugIns.Models.Filter;
using Range = Dial.PlugIns.Models.Filter.Range;

namespace Dial.PlugIns.Backend.ArticleSearch.Filter;

public class CctFilter : IFilter
{
    private readonly Range _selectedRange;
    private readonly int _cctMin;
    private readonly int _cctMax;

    public CctFilter(Range selectedRange, List<Article> articles)
    {
        _selectedRange = selectedRange;
        // If the query returns no values, _cctMin and _cctMax stay 0.
        var allCct = new ColourTemperatureQuery().Fetch(articles);
        if (allCct.Any())
        {
            _cctMin = allCct.Min();
            _cctMax = allCct.Max();
        }
    }
    public bool IsMatch(Article article)
    {
        // For a catalogue spanning 2700 to 6500, a selected range of exactly 2700 to 6500 lets
        // every article through without inspecting its lamps.
        if (_selectedRange == null || (_selectedRange.Min == _cctMin && _selectedRange.Max == _cctMax))
            return true;

        var rangeFilter = new RangeFilter(_selectedRange);
        // Colour temperatures that do not parse as integers are skipped rather than failing the
        // conversion.
        var values = article.Lamps.Where(l => int.TryParse(l.ColorTemperature, out _)).Select(l => System.Convert.ToInt32(l.ColorTemperature));
        if (values.Any(rangeFilter.IsMatch)) return true;

        // Module channels are checked only when no direct lamp fell inside the range.
        values = article.Modules.SelectMany(m => m.Channels.Where(c => int.TryParse(c.Lamp.ColorTemperature, out _))
                                                          .Select(c => System.Convert.ToInt32(c.Lamp.ColorTemperature)));
        if (values.Any(rangeFilter.IsMatch))
            return true;
        return false;
    }
}
