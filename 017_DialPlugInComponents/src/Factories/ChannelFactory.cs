using System.Collections.Concurrent;
using Dial.Catalogues.SearchTableRx;
using Dial.PlugInComponents.Model;
using Optional.Unsafe;
using SearchTableWorksEnums;

namespace Dial.PlugInComponents.Factories;

/// <summary>
/// Fills channel data of an article from its search rows and links channels to their lamps.
/// </summary>
public static class ChannelFactory
{
    public static void ReadChannel(ConcurrentDictionary<int, Channel> channels,
        ConcurrentDictionary<int, Lamp> lamps,
        Article article,
        SearchRow searchRow)
    {
        // Channels are keyed by the row's parent id, so every row under one channel node updates
        // the same Channel.
        var channel = channels.GetOrAdd(searchRow.ParentId, id => new Channel
            { NodeId = id });
        ReadValue(searchRow, channel, lamps, article);
    }

    private static void ReadValue(SearchRow searchRow, Channel channel,
        ConcurrentDictionary<int, Lamp> lamps,
        Article article)
    {
        switch (searchRow.Category)
        {
            case SearchCategories.LampXIllustrationLink:
                // A missing node id becomes key 0, so all such rows share one lamp.
                var lamp = lamps.GetOrAdd(searchRow.NodeId.ValueOrDefault(), id =>
                {
                    var newLamp = new Lamp
                    {
                        NodeId = id,
                        UsedInArticles = new List<Article>(),
                        UsedInEquipment = new List<Equipment>(),
                        AdditionalInfos = new Dictionary<string, string>()
                    };
                    // The link to an article is made only when a lamp is created; a lamp that
                    // already exists for another article is not added to this one. Under
                    // concurrency the factory may run for a copy that is then thrown away, yet
                    // still gets added to the article.
                    if (!article.Lamps.Contains(newLamp))
                    {
                        article.Lamps.Add(newLamp);
                        newLamp.UsedInArticles.Add(article);
                    }

                    return newLamp;
                });

                channel.Lamp = lamp;
                break;
            case SearchCategories.NrLamps:
                channel.NrLamps = searchRow.Numeric.ValueOrDefault();
                break;
            case SearchCategories.Article_or_Node:
                channel.Name = searchRow.Value.ValueOrDefault();
                break;
            case SearchCategories.ModulAnzeigename_string:
                channel.DisplayName = searchRow.Value.ValueOrDefault();
                break;
            case SearchCategories.LDCIllustrationLink:
                channel.Ldc = searchRow.NodeId.ValueOrDefault();
                break;
            default:;
                break;
        }
    }
}
