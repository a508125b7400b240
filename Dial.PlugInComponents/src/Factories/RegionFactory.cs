/*
 * Links an article to a region shared across articles. Regions are keyed by the row's ParentId, so
 * repeated rows reuse one Region, and each link is recorded on both the article and the region.
 */
using System.Collections.Concurrent;
using Dial.Catalogues.SearchTableRx;
using Dial.PlugInComponents.Model;

namespace Dial.PlugInComponents.Factories;

public class RegionFactory
{
    public static void ReadRegion(ConcurrentDictionary<int, Region> regions, Article article, SearchRow searchRow)
    {
        Region region = regions.GetOrAdd(searchRow.ParentId, id => new Region
        {
            NodeId = id,
            UsedInArticles = new List<Article>(),
        });

        // This check adds each link only once, so several rows naming the same region don't
        // duplicate it in either list.
        if (!article.Regions.Contains(region))
        {
            article.Regions.Add(region);
            region.UsedInArticles.Add(article);
        }

        if (searchRow.Category == SearchTableWorksEnums.SearchCategories.Bezeichnung)
        {
            region.Name = searchRow.GetStringValue();
        }
    }
}
