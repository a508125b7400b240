/*
 * Fills a single ManufacturerInfos object from search-table rows, one field per row, selected by
 * the row's category. Unlike the other factories it does no dictionary lookup and no article
 * linking: the caller passes the one target object, each matching row overwrites its field so the
 * last row wins, and rows with other categories leave the object unchanged.
 */
using Dial.Catalogues.SearchTableRx;
using Dial.PlugInComponents.Model;
using Optional.Unsafe;
using SearchTableWorksEnums;

namespace Dial.PlugInComponents.Factories;

public class ManufacturerInfoFactory
{
    public static void ReadManufacturerInfo(ManufacturerInfos manufacturerInfos, SearchRow searchRow)
    {
        switch (searchRow.Category)
        {
            // The five logo slots hold the row's NodeId rather than picture data, and take the
            // type's default when the row carries none.
            case SearchCategories.CatLogoManufacturerPicture1:
                manufacturerInfos.ManufacturerPicture1 = searchRow.NodeId.ValueOrDefault();
                break;
            case SearchCategories.CatLogoManufacturerPicture2:
                manufacturerInfos.ManufacturerPicture2 = searchRow.NodeId.ValueOrDefault();
                break;
            case SearchCategories.CatLogoManufacturerPicture3:
                manufacturerInfos.ManufacturerPicture3 = searchRow.NodeId.ValueOrDefault();
                break;
            case SearchCategories.CatLogoManufacturerPicture4:
                manufacturerInfos.ManufacturerPicture4 = searchRow.NodeId.ValueOrDefault();
                break;
            case SearchCategories.CatLogoManufacturerPicture5:
                manufacturerInfos.ManufacturerPicture5 = searchRow.NodeId.ValueOrDefault();
                break;
            case SearchCategories.CatManufacturerUrl:
                // Contact fields take the row's Value as it stands; nothing here checks or
                // reformats it.
                manufacturerInfos.Url = searchRow.Value.ValueOrDefault();
                break;
            case SearchCategories.CatManufacturerEmail:
                manufacturerInfos.Email = searchRow.Value.ValueOrDefault();
                break;
            case SearchCategories.CatManufacturerEmail2:
                manufacturerInfos.Email2 = searchRow.Value.ValueOrDefault();
                break;
            case SearchCategories.CatManufacturerTelephone:
                manufacturerInfos.Telephone = searchRow.Value.ValueOrDefault();
                break;
            case SearchCategories.CatManufacturerTelephone2:
                manufacturerInfos.Telephone2 = searchRow.Value.ValueOrDefault();
                break;
            case SearchCategories.CatManufacturerMobilephone:
                manufacturerInfos.MobilePhone = searchRow.Value.ValueOrDefault();
                break;
            case SearchCategories.CatManufacturerMobilephone2:
                manufacturerInfos.MobilePhone2 = searchRow.Value.ValueOrDefault();
                break;
        }
    }
}
