/*
 * Builds an article's mountings from search-table rows, one row at a time. The row's ParentId
 * picks the article's Mounting with that NodeId, which is created and appended the first time it
 * is seen. The row's Category picks the one field that receives the row's value, so rows sharing a
 * ParentId fill one Mounting field by field.
 */
using Dial.Catalogues.SearchTableRx;
using Dial.PlugInComponents.Model;
using Optional.Unsafe;

namespace Dial.PlugInComponents.Factories;

public static class MountingFactory
{
    public static void AddMountingInformation(Article article, SearchRow searchRow)
    {
        Mounting mounting = GetOrAddMountingType(article, searchRow.ParentId);
        // A row with any other category still leaves a new, empty Mounting on the article, and an
        // absent optional value is stored as the type's default.
        switch (searchRow.Category)
        {
            case SearchTableWorksEnums.SearchCategories.Bezeichnung:
                mounting.MountingType = searchRow.Value.ValueOrDefault();
                break;
            
            case SearchTableWorksEnums.SearchCategories.LBU_SpeziGehaeuseCode:
                mounting.MountingTypeId = searchRow.NodeId.ValueOrDefault();
                break;

            case SearchTableWorksEnums.SearchCategories.LBU_Distance:
                mounting.DefaultDistance = searchRow.Numeric.ValueOrDefault();
                break;

            case SearchTableWorksEnums.SearchCategories.LBU_SpeziGehaeuseWert:
                mounting.MountingHeight = searchRow.Numeric.ValueOrDefault();
                break;
        }
    }

    private static Mounting GetOrAddMountingType(Article article, int id)
    {
        if (article.MountingTypes.Any(m => m.NodeId == id))
        {
            return article.MountingTypes.First(m => m.NodeId == id);
        }
        
        Mounting mounting = new Mounting
        {
            NodeId = id,
        };
            
        article.MountingTypes.Add(mounting);
        return mounting;
    }
}
