/*
 * Collects distinct positive flux values for the articles. It takes one value for each lamp with
 * positive flux and one value per module, equal to the summed flux of its channels' lamps.
 */
using Dial.PlugInComponents.Model;

namespace Dial.PlugIns.Backend.ArticleSearch.Queries.Lamp;

using Article = Dial.PlugInComponents.Model.Article;

public class LampFluxQuery : IQuery<double>
{
    public HashSet<double> Fetch(IEnumerable<Article> dataContext)
    {
        return new HashSet<double>(
            dataContext
                .SelectMany(article =>
                {
                    bool hasModules = article.Modules.Any();
                    var fluxes = article.Lamps
                        .Where(l => l.Flux > 0)
                        .Select(l => l.Flux)
                        .ToList();
                    if (hasModules)
                    {
                        // Two channels with lamp flux 500 and 300 give 800 for the module; a
                        // module with no positive channel sums to 0.
                        fluxes.AddRange(article.Modules
                            .Select(module => module.Channels
                                .Where(c => c.Lamp.Flux > 0)
                                .Sum(channel => channel.Lamp.Flux)));
                           
                    }

                    // Drops the 0 sums produced by modules that have no channel with positive
                    // flux.
                    return fluxes.Where(p => p > 0);
                })
                .OrderBy(x => x));
    }
}
