/*
 * Passes an article when one of its lamps, or a lamp on any module channel, has the selected
 * colour, comparing both sides in lower case. A blank or "-" selection passes every article, and
 * so does a null article.
 */
using Dial.PlugInComponents.Model;
using Dial.PlugInComponents.Translations;
using System.Collections.Generic;
using System.Linq;

namespace Dial.PlugIns.Backend.ArticleSearch.Filter;

public class LightColourFilter : IFilter
{
    private readonly string _selectedLightColour;

    public LightColourFilter(string selectedLightColour)
    {
        _selectedLightColour = selectedLightColour;
    }

    public bool IsMatch(Article article)
    {
        if (string.IsNullOrWhiteSpace(_selectedLightColour) || _selectedLightColour.Equals("-") || article == null)
        {
            return true;
        }

        // The lamp list is used only when it is non-empty and holds no nulls. Otherwise, or when
        // no lamp colour matches, the module channels decide.
        if (IsListValid(article.Lamps))
        {
            if (article.Lamps.Select(GetLampColor).Contains(_selectedLightColour.ToLower()))
            {
                return true;
            }
        }

        return IsListValid(article.Modules) && article.Modules.SelectMany(m => m.Channels.Select(c => GetLampColor(c.Lamp))).Contains(_selectedLightColour.ToLower());
    }

    private static bool IsListValid<T>(List<T> list)
    {
        return list != null && list.Any() && list.TrueForAll(e => e != null);
    }

    /// <summary>
    /// A null lamp or missing colour gives an empty string, which a non-blank selection never
    /// equals; this keeps the lookup from failing on missing data.
    /// </summary>
    private static string GetLampColor(Lamp lamp)
    {
        return lamp != null && !string.IsNullOrEmpty(lamp.Color) ? lamp.Color.ToLower() : string.Empty;
    }
}
