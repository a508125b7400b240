/*
 * Turns colour temperature strings from lamps and module channel lamps into integers and returns
 * the distinct ones. For each article, only non-blank strings are parsed through ConvertToInt.
 * These per-article lists are flattened, ordered and added to the set one by one.
 */
using Dial.PlugInComponents.Model;

namespace Dial.PlugIns.Backend.ArticleSearch.Queries.Lamp;

using Article = Dial.PlugInComponents.Model.Article;

public class ColourTemperatureQuery : IQuery<int>
{
    /// <summary>
    /// Returns 0 for blank input. Both lower- and upper-case k are stripped, so "3000K" and "3000
    /// k" both give 3000, because int.TryParse accepts surrounding spaces.
    /// </summary>
    static int ConvertToInt(string? cct)
    {
        if (string.IsNullOrWhiteSpace(cct))
            return 0;

        if (cct.ToLower().Contains("k"))
        {
            cct = cct.Replace("k", "").Replace("K", "");
        }
        
        // A failed parse leaves result at 0, and that 0 enters the set like any other value.
        int.TryParse(cct, out var result);
        return result;
    }

    public HashSet<int> Fetch(IEnumerable<Article> dataContext)
    {
        var result = dataContext.SelectMany(article =>
        {
            bool hasModules = article.Modules.Any();
            var ccts = article.Lamps
                .Where(l => !string.IsNullOrWhiteSpace(l.ColorTemperature))
                .Select(lamp => ConvertToInt(lamp.ColorTemperature))
                .ToList();
            if (hasModules)
            {
                ccts.AddRange(article.Modules
                    .SelectMany(module => module.Channels
                        .Where(c => !string.IsNullOrWhiteSpace(c.Lamp.ColorTemperature))
                        .Select(channel => ConvertToInt(channel.Lamp.ColorTemperature))));
            }

            return ccts;
        }).OrderBy(x => x);


        var set = new HashSet<int>(); 
        foreach (var item in result)
        {
            set.Add(item);
        }

        return set;
    }
}
