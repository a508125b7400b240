/*
 * Collects the distinct non-blank DCLampType strings from each article's lamps and from the lamp
 * of every module channel, merging all articles into one set sorted before insertion.
 */
using Dial.PlugInComponents.Model;

namespace Dial.PlugIns.Backend.ArticleSearch.Queries.Lamp;

using Article = Dial.PlugInComponents.Model.Article;

public sealed class LampTypeQuery : IQuery<string>
{
    public HashSet<string> Fetch(IEnumerable<Article> dataContext)
    {
        return new HashSet<string>(
            dataContext
                .SelectMany(article =>
                {
                    bool hasModules = article.Modules.Any();
                    var types = article.Lamps
                        .Where(l => !string.IsNullOrWhiteSpace(l.DCLampType))
                        .Select(l => l.DCLampType)
                        .ToList();
                    if (hasModules)
                    {
                        // Each channel adds its own lamp type, so the same type on many channels
                        // collapses to one entry in the set.
                        types.AddRange(
                            article.Modules.SelectMany(
                                module => module.Channels
                                    .Where(c => !string.IsNullOrWhiteSpace(c.Lamp.DCLampType))
                                    .Select(channel => channel.Lamp.DCLampType)));
                    }

                    return types;
                }).OrderBy(x => x));
    }
}
