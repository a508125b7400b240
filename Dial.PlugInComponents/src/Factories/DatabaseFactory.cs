/*
 * Copies one search-table row into a Database by its category, setting the label, internal name or
 * timestamp. Rows of any other category are ignored. A later row of the same category overwrites
 * the earlier value.
 */
using Dial.Catalogues.SearchTableRx;
using Dial.PlugInComponents.Model;
using SearchTableWorksEnums;
using Optional.Unsafe;

namespace Dial.PlugInComponents.Factories;

public class DatabaseFactory
{
    public static void ReadDatabase(Database database, SearchRow searchRow)
    {
        switch (searchRow.Category)
        {
            case SearchCategories.DBInfoName:
                database.Label = searchRow.Value.ValueOrDefault();
                break;
            case SearchCategories.DBInfoInternalName:
                database.InternalName = searchRow.Value.ValueOrDefault();
                break;
            case SearchCategories.DBInfoTimestamp:
                // The timestamp is kept as the row's text, not parsed.
                database.TimeStamp = searchRow.Value.ValueOrDefault();
                break;
            default:;
                break;
        }
    }
}
