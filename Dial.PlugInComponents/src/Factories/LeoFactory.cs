/*
 * Builds Leo objects from search-table rows. Each row names its leo by ParentId; the leo is found
 * or created in the shared dictionary, attached once to the article, and then given one property
 * chosen by the row's category. Unknown categories are ignored, and later rows overwrite earlier
 * ones.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using Dial.Catalogues.SearchTableRx;
using Dial.PlugInComponents.Model;
using Optional.Unsafe;
using SearchTableWorksEnums;

namespace Dial.PlugInComponents.Factories;

public class LeoFactory
{

    public static void ReadLeo(ConcurrentDictionary<int, Leo> leos,
    Article article, SearchRow searchRow)
    {
        // UsedInArticle is set only when the leo is created, so it records the first article that
        // met this ParentId, even if later articles also list the leo.
        var leo = leos.GetOrAdd(searchRow.ParentId, i => new Leo
        {
            NodeId = i,
            UsedInArticle = article,
            LdcModifications = new List<ModifiedLdc>()
        });

        if (!article.Leos.Contains(leo))
        {
            article.Leos.Add(leo);
        }

        switch (searchRow.Category)
        {
            case SearchCategories.CAT_ASSORTED:
                leo.Ldc = searchRow.NodeId.ValueOrDefault();
                break;
            case SearchCategories.CatAlternativedBase:
                leo.Socket = searchRow.GetStringValue();
                break;
            case SearchCategories.CatUsesLampOrEquipmentAttributes:
                // Only exactly 1 counts as true, so 0, 2 or a missing value all give false.
                leo.UseLampOrEquipmentPhotometry = searchRow.Numeric.ValueOrDefault() == 1;
                break;
            case SearchCategories.CatSizeX:
                leo.SizeX = searchRow.Numeric.ValueOrDefault();
                break;
            case SearchCategories.CatSizeY:
                leo.SizeY = searchRow.Numeric.ValueOrDefault();
                break;
            case SearchCategories.CatSizeZ:
                leo.SizeZ = searchRow.Numeric.ValueOrDefault();
                break;
            case SearchCategories.CAT_CHANNEL_SHAPE:
                // Convert.ToInt32 rounds a fractional value rather than truncating it.
                leo.Shape = System.Convert.ToInt32(searchRow.Numeric.ValueOrDefault());
                break;
            case SearchCategories.CAT_LIGHTINGEQUIPMENT_IS_EMERGENCY:
                leo.IsEmergency = searchRow.Numeric.ValueOrDefault() == 1;
                break;
        }
    }
}
