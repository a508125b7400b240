/*
 * Builds channel records from search-table rows, one row per call, by filling properties of a
 * Channel picked out by the row's parent id. Channels and lamps live in dictionaries the caller
 * shares across calls, so rows with the same parent id fill one channel. Lamps found by node id
 * are shared, and each one is linked to every article that uses it. Each row sets one property
 * chosen by its category.
 */
using System.Collections.Concurrent;
using Dial.Catalogues.SearchTableRx;
using Dial.PlugInComponents.Model;
using Optional.Unsafe;
using SearchTableWorksEnums;

namespace Dial.PlugInComponents.Factories;

public static class ChannelFactory
{
    public static void ReadChannel(ConcurrentDictionary<int, Channel> channels,
        ConcurrentDictionary<int, Lamp> lamps,
        Article article,
        SearchRow searchRow)
    {
        // The first row for a ParentId creates the channel with only NodeId set. Later rows fill
        // in the rest.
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
                // A row without a NodeId falls back to key 0, so all such rows share the lamp
                // stored under 0.
                var lamp = lamps.GetOrAdd(searchRow.NodeId.ValueOrDefault(), id =>
                {
                    var newLamp = new Lamp
                    {
                        NodeId = id,
                        UsedInArticles = new List<Article>(),
                        UsedInEquipment = new List<Equipment>(),
                        AdditionalInfos = new Dictionary<string, string>()
                    };
                    return newLamp;
                });

                // The link to an article is made for the lamp kept in the dictionary, whether it
                // was just created or already exists for another article.
                if (!article.Lamps.Contains(lamp))
                {
                    // The lamp is added to the article and the article to the lamp, so the link
                    // works from both sides. The check above stops duplicates when several
                    // channels of one article use the same lamp.
                    article.Lamps.Add(lamp);
                    lamp.UsedInArticles.Add(article);
                }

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
            // Other categories leave the channel unchanged.
            default:;
                break;
        }
    }
}
