/*
 * Collects the distinct non-blank Socket strings from each article's lamps and from the lamp of
 * every module channel, merging all articles into one set sorted before insertion.
 */
using Dial.PlugInComponents.Model;

namespace Dial.PlugIns.Backend.ArticleSearch.Queries.Lamp;

using Article = Dial.PlugInComponents.Model.Article;

public class SocketQuery : IQuery<string>
{
    public HashSet<string> Fetch(IEnumerable<Article> dataContext)
    {
        return new HashSet<string>(
            dataContext
                .SelectMany(article =>
                {
                    bool hasModules = article.Modules.Any();
                    var colors = article.Lamps
                        .Where(l => !string.IsNullOrWhiteSpace(l.Socket))
                        .Select(l => l.Socket)
                        .ToList();
                    if (hasModules)
                    {
                        // Channel sockets are added one per channel rather than aggregated per
                        // module, and blanks are filtered on both paths, so the set holds only
                        // non-blank strings.
                        colors.AddRange(
                            article.Modules.SelectMany(
                                module => module.Channels
                                    .Where(c => !string.IsNullOrWhiteSpace(c.Lamp.Socket))
                                    .Select(channel => channel.Lamp.Socket)));
                    }

                    return colors;
                }).OrderBy(x => x));
    }
}
