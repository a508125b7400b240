/*
 * Builds and fills in Accessory objects from search rows, keeping one instance per parent id in a
 * shared concurrent dictionary. ReadAccessory first gets or creates the accessory for the row,
 * then links it to the article in both directions. It then sends the row's value to a scalar
 * field, a positional file slot, the additional-info map or a colour-temperature combi, depending
 * on the row's category. Callers feed it every row for an article. The dictionaries passed in
 * carry state across calls, so later rows add to accessories created by earlier ones.
 */
using System.Collections.Concurrent;
using System.Linq;
using Dial.Catalogues.SearchTableRx;
using Dial.PlugInComponents.Factories;
using Dial.PlugInComponents.Model;
using SearchTableWorksEnums;
using Logger = Dial.Infrastructure.Logging.Logger;
using System;
using Optional.Unsafe;

namespace Dial.PlugInComponents.Factories;

public class AccessoryFactory
{
    /// <summary>
    /// Keys the accessory by the row's ParentId, not its NodeId, so all rows that share a parent
    /// update the same object. The new object's NodeId is set to that parent id.
    /// </summary>
    public static Accessory GetOrCreateAccessory(ConcurrentDictionary<int, Accessory> accessories, SearchRow searchRow)
    {
        // GetOrAdd may run the factory more than once under contention, but only one result is
        // stored and returned. Every collection starts empty so that later Contains, Add and
        // ContainsKey calls never hit a null.
        return accessories.GetOrAdd(searchRow.ParentId, key => new Accessory
        {
            NodeId = key,
            UsedInCombis = [],
            UsedInArticles = [],
            AdditionalInfos = [],
            AdditionalPictures = [],
            AdditionalPdfs = [],
            AdditionalFiles = []
        });
    }

    public static void ReadAccessory(ConcurrentDictionary<int, Accessory> accessories,
        ConcurrentDictionary<int, AccessoryCombi> accessoryCombis, Article article, SearchRow searchRow)
    {
        // This runs before the category switch, so even a row with an unhandled category still
        // creates the accessory and links it to the article.
        var accessory = GetOrCreateAccessory(accessories, searchRow);

        // The Contains checks on both sides keep the article–accessory link free of duplicates
        // when several rows for the same accessory arrive for one article.
        if (!article.Accessories.Contains(accessory))
        {
            article.Accessories.Add(accessory);
        }

        if (!accessory.UsedInArticles.Contains(article)) {
            accessory.UsedInArticles.Add(article);
        }

        switch (searchRow.Category)
        {
            case SearchCategories.NameAcce:
                accessory.Name = searchRow.GetStringValue();
                break;
            case SearchCategories.NumberAcce:
                accessory.Number = searchRow.GetStringValue();
                break;
            case SearchCategories.DescriptionAcce:
                accessory.Description = searchRow.GetStringValue();
                break;
            case SearchCategories.EANCodeAcce:
                accessory.Ean = searchRow.GetStringValue();
                break;
            case SearchCategories.Accessory_FluxCorrectionFactor:
                // ValueOrDefault gives the type's default, such as 0 for a number, when the row
                // has no numeric value, so a missing value overwrites any earlier factor.
                accessory.FluxCorrectionFactor = searchRow.Numeric.ValueOrDefault();
                break;
            case SearchCategories.Accessory_Type:
                accessory.AccessoryType = searchRow.GetStringValue();
                break;
            case SearchCategories.Accessory_Picture:
                // If the row has no NodeId, the picture is set to the default value rather than
                // left unchanged.
                accessory.Picture = searchRow.NodeId.ValueOrDefault();
                break;
            case SearchCategories.Accessory_Picture2:
                accessory.Picture2 = searchRow.NodeId.ValueOrDefault();
                break;
            // All of these categories share one handler that derives a file slot from the enum
            // name and also records the row's text under that name.
            case SearchCategories.Accessory_Display3DLight:
            case SearchCategories.Accessory_Display3DDesign:
            case SearchCategories.Accessory_DisplayAnyAccessories:
            case SearchCategories.Accessory_DisplaySingelAccessories:
            case SearchCategories.Accessory_DisplayColor:
            case SearchCategories.Accessory_DisplayNoColor:
            case SearchCategories.Accessory_DisplayScrewOn:
            case SearchCategories.Accessory_DisplayClick:
            case SearchCategories.Accessory_DisplaySuppliedInprint:
            case SearchCategories.Accessory_DisplaySuppliedBuyable:
            case SearchCategories.Velvotia_MountingInstructions:
            case SearchCategories.Velvotia_Warnings:
            case SearchCategories.Velvotia_ElectricalConnecting:
            case SearchCategories.Velvotia_ElectricalInformation:
            case SearchCategories.Velvotia_LightEngineeringInformation:
            case SearchCategories.Velvotia_DimmingInformation:
            case SearchCategories.Velvotia_MechanicalInformation:
            case SearchCategories.Velvotia_OptionalInformation:
            case SearchCategories.Velvotia_Additional:
            case SearchCategories.Velvotia_OptionalAccessories:
            case SearchCategories.Velvotia_ChangingColorTemperature:
            case SearchCategories.Velvotia_SwitchBehaviourInformationAndPictures:
            case SearchCategories.Velvotia_LifetimeInformation:
            case SearchCategories.Velvotia_PackagingInformation:
            case SearchCategories.Velvotia_TypePlugInformation:
            case SearchCategories.Calnorex_MountingInstructions:
            case SearchCategories.Calnorex_WarningsInformation:
            case SearchCategories.Calnorex_Electrical_Connection_Notes:
            case SearchCategories.Calnorex_Electrical_InformationandPictures:
            case SearchCategories.Calnorex_LightEngineeringInformationandPictures:
            case SearchCategories.Calnorex_DimmingInformationandPictures:
            case SearchCategories.Calnorex_MechanicalInformationandPictures:
            case SearchCategories.Calnorex_OptionalSpecialInformation:
            case SearchCategories.Calnorex_SpecialApplicationsConditionsofuse:
            case SearchCategories.Calnorex_OptionalAccessories:
            case SearchCategories.Calnorex_ChangingColourTemperature:
            case SearchCategories.Calnorex_BehaviourofSwitch:
            case SearchCategories.Calnorex_LifeTimeInformation:
            case SearchCategories.Calnorex_PackagingInformation:
            case SearchCategories.Calnorex_TypePlugInformationandPictures:
            case SearchCategories.Calvarix_InstallationInstructions:
            case SearchCategories.Calvarix_ElectricalConnectionandDimmingInformation:
            case SearchCategories.Calvarix_OptionalParts:
            case SearchCategories.Calvarix_ChangingColorTemperatureViaSwitch:
            case SearchCategories.Calvarix_SwitchingMovingSensor:
            case SearchCategories.Calvarix_DimmingMovingSensor:
            case SearchCategories.Calvarix_EmergencyOperation:
            case SearchCategories.Calvarix_BasicInformation_SiteApplication_Miscellaneous:
            case SearchCategories.Calvarix_SafetyInformation:
            case SearchCategories.Calvarix_PackageInformation:
            case SearchCategories.Tellevex_ModbusRegisters:
            case SearchCategories.Norvebex_DataSheetBeltLuminaires:
            case SearchCategories.Norvebex_BeltLuminaireTypes:
            case SearchCategories.Norvebex_AluminiumProfiles:
            case SearchCategories.Norvebex_AluminiumProfileTypes:
            case SearchCategories.Norvebex_FltrackBeltLuminaires:
            case SearchCategories.Norvebex_FltrackBeltProfiles:
            case SearchCategories.Norvebex_FltrackBeltInstallers:
            case SearchCategories.Norvebex_Instructions:
            case SearchCategories.Norvebex_Feedbox:
                var category = searchRow.Category.ToString();
                // Gathers every digit character from anywhere in the enum name and parses them as
                // one number. For example, "Accessory_Display3DLight" yields 3, while a name with
                // no digits parses an empty string, fails, and skips the file step. A zero or a
                // digit run that overflows int also skips it.
                if (int.TryParse(new string(category.Where(char.IsNumber).ToArray()), out var filePosition) &&
                    filePosition > 0)
                {
                    // The file takes the row's raw value and node id, each falling back to its
                    // default when absent.
                    var additionalFile = new AdditionalFile(searchRow.Value.ValueOrDefault(),
                        searchRow.NodeId.ValueOrDefault());
                    // The name prefix picks the target map, compared ordinally so case must match
                    // exactly. A name that matches none of the three prefixes builds the file but
                    // stores it nowhere.
                    if (category.StartsWith("AdditionalPicture", StringComparison.Ordinal))
                    {
                        // Add would throw on a duplicate key, so the first file seen at a position
                        // is kept and later ones at that position are ignored.
                        if (!accessory.AdditionalPictures.ContainsKey(filePosition))
                        {
                            accessory.AdditionalPictures.Add(filePosition, additionalFile);
                        }
                    }
                    else if (category.StartsWith("AdditionalPDF", StringComparison.Ordinal))
                    {
                        if (!accessory.AdditionalPdfs.ContainsKey(filePosition))
                        {
                            accessory.AdditionalPdfs.Add(filePosition, additionalFile);
                        }
                    }
                    else if (category.StartsWith("AdditionalFile", StringComparison.Ordinal))
                    {
                        if (!accessory.AdditionalFiles.ContainsKey(filePosition))
                        {
                            accessory.AdditionalFiles.Add(filePosition, additionalFile);
                        }
                    }
                }
                // Runs whether or not a file slot was filled. It is keyed by the full category
                // name, and the first value seen for a category wins.
                if (!accessory.AdditionalInfos.ContainsKey(searchRow.Category.ToString()))
                {
                    accessory.AdditionalInfos.Add(searchRow.Category.ToString(),
                        searchRow.GetStringValue());
                }

                break;

            // The row's NodeId identifies the combi, and a missing NodeId falls back to the
            // default key, such as 0. The four Contains checks below link article, combi and
            // accessory to one another without duplicates.
            case SearchCategories.Accessorieschangingcolortemperature:
                var combi = AccessoryCombiFactory.GetOrCreateAccessoryCombi(accessoryCombis, searchRow.NodeId.ValueOrDefault());
                if (!article.AccessoryCombis.Contains(combi))
                {
                    article.AccessoryCombis.Add(combi);
                }
                if (!combi.UsedInArticles.Contains(article))
                {
                    combi.UsedInArticles.Add(article);
                }
                if (!combi.Accessories.Contains(accessory))
                {
                    combi.Accessories.Add(accessory);
                }
                if (!accessory.UsedInCombis.Contains(combi))
                {
                    accessory.UsedInCombis.Add(combi);
                }
                break;
            // Rows whose category is not listed above change nothing beyond the article–accessory
            // link made before the switch.
            default:
                break;
        }
    }
}
