/*
 * Collects distinct positive power values for the articles. It takes one value for each lamp with
 * positive power and one per module, equal to the summed power of its channels' lamps.
 */
using Dial.PlugInComponents.Model;

namespace Dial.PlugIns.Backend.ArticleSearch.Queries.Lamp;

using Article = Dial.PlugInComponents.Model.Article;

public class LampPowerQuery : IQuery<double>
{
    public HashSet<double> Fetch(IEnumerable<Article> dataContext)
    {
        return new HashSet<double>(
            dataContext
                .SelectMany(article =>
                {
                    bool hasModules = article.Modules.Any();
                    var fluxes = article.Lamps
                        .Where(l => l.Power > 0)
                        .Select(l => l.Power)
                        .ToList();
                    if (hasModules)
                    {
                        // Channels at 20 and 15 give 35 for the module; a module without positive
                        // channel power contributes 0, which the final filter then removes.
                        fluxes.AddRange(article.Modules
                            .Select(module => module.Channels
                                .Where(c => c.Lamp.Power > 0)
                                .Sum(channel => channel.Lamp.Power)));
                           
                    }

                    return fluxes.Where(p => p > 0);
                }));
    }
}
