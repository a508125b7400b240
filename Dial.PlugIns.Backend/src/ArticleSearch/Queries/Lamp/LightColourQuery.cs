/*
 * Builds one case-insensitive set of non-blank light colour names, taking each article's own lamps
 * and, when it has modules, every channel lamp too; all names are sorted before the set is filled.
 */
using Dial.PlugInComponents.Model;

namespace Dial.PlugIns.Backend.ArticleSearch.Queries.Lamp;

using Article = Dial.PlugInComponents.Model.Article;

/// <summary>
/// Light colours from article lamps and channel lamps, compared without regard to case.
/// </summary>
public class LightColourQuery : IQuery<string>
{
    public HashSet<string> Fetch(IEnumerable<Article> dataContext)
    {
        // Sorting happens before insertion, so when names differ only in case, e.g. "Warm" and
        // "warm", the spelling that comes first in that order is the one kept.
        return new HashSet<string>(
            dataContext
                .SelectMany(article =>
                {
                    bool hasModules = article.Modules.Any();
                    var colors = article.Lamps
                        .Where(l => !string.IsNullOrWhiteSpace(l.Color))
                        .Select(l => l.Color)
                        .ToList();
                    if (hasModules)
                    {
                        colors.AddRange(
                            article.Modules.SelectMany(
                                module => module.Channels
                                    .Where(c => !string.IsNullOrWhiteSpace(c.Lamp.Color))
                                    .Select(channel => channel.Lamp.Color)));
                    }

                    return colors;
                }).OrderBy(x => x), StringComparer.OrdinalIgnoreCase);
    }
}
