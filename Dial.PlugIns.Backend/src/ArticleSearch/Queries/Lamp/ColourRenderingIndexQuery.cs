/*
 * Collects the distinct positive ColorIndex values of each article's lamps and of the lamp behind
 * every module channel, then merges all articles into one set of ints.
 */
using Dial.PlugInComponents.Model;

namespace Dial.PlugIns.Backend.ArticleSearch.Queries.Lamp;

using Article = Dial.PlugInComponents.Model.Article;

public class ColourRenderingIndexQuery : IQuery<int>
{

#region IQuery

    public HashSet<int> Fetch(IEnumerable<Article> dataContext)
    {
        return new HashSet<int>(
            dataContext
                .SelectMany(article =>
                {
                    bool hasModules = article.Modules.Any();
                    var colors = article.Lamps
                        .Where(l => l.ColorIndex > 0)
                        .Select(lamp => lamp.ColorIndex)
                        .ToList();
                    // Module channels add one value per channel, unlike the flux and power queries
                    // that sum per module; an article without modules keeps only its lamp list.
                    if (hasModules)
                    {
                        colors.AddRange(article.Modules
                            .SelectMany(module => module.Channels
                                .Where(c => c.Lamp.ColorIndex > 0)
                                .Select(channel => channel.Lamp.ColorIndex)));
                    }

                    return colors;
                })
                .OrderBy(x => x));
    }

#endregion

}
