/*
 * Builds Lamp objects from search-table rows, one row at a time, where each row carries a single
 * category and value for a lamp named either by its ParentId or passed in directly. Lamps live in
 * a shared ConcurrentDictionary keyed by node id, so GetOrCreateLamp and the three-argument
 * ReadLamps find or create the same instance, always with every collection initialised empty. The
 * article overload also links lamp and article both ways, once per pair. Both ReadLamps overloads
 * then hand the row to ReadValue, which copies the value into one property or into the additional
 * info, picture, PDF or file dictionaries.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Dial.Catalogues.SearchTableRx;
using Dial.PlugInComponents.Model;
using Optional.Unsafe;
using SearchTableWorksEnums;

namespace Dial.PlugInComponents.Factories;

public static class LampFactory
{
    /// <summary>
    /// Returns the lamp stored under id and creates it with empty collections if it is absent. As
    /// with any GetOrAdd, the factory may run more than once under contention, but only one lamp is
    /// kept and every caller gets that one.
    /// </summary>
    public static Lamp GetOrCreateLamp(ConcurrentDictionary<int, Lamp> lamps, int id)
    {
        return lamps.GetOrAdd(id, i => new Lamp
        {
            NodeId = i,
            UsedInArticles = new List<Article>(),
            UsedInEquipment = new List<Equipment>(),
            AdditionalInfos = new Dictionary<string, string>(),
            AdditionalPictures = new Dictionary<int, AdditionalFile>(),
            AdditionalPdfs = new Dictionary<int, AdditionalFile>(),
            AdditionalFiles = new Dictionary<int, AdditionalFile>(),
            Groups = new ConcurrentDictionary<string, Group>()
        });
    }

    /// <summary>
    /// Applies one row to a lamp the caller already holds, with no dictionary lookup and no article
    /// links, so the caller decides which lamp the row belongs to.
    /// </summary>
    public static void ReadLamps(Lamp lamp, SearchRow searchRow)
    {
        ReadValue(searchRow, lamp);
    }

    public static void ReadLamps(ConcurrentDictionary<int, Lamp> lamps,
        Article article, SearchRow searchRow)
    {
        // The row's ParentId, not its NodeId, names the lamp, so all rows describing one lamp
        // collapse onto one instance. The initialiser matches GetOrCreateLamp, so lamps from
        // either path start out alike.
        var lamp = lamps.GetOrAdd(searchRow.ParentId, i => new Lamp
        {
            NodeId = i,
            UsedInArticles = new List<Article>(),
            UsedInEquipment = new List<Equipment>(),
            AdditionalInfos = new Dictionary<string, string>(),
            AdditionalPictures = new Dictionary<int, AdditionalFile>(),
            AdditionalPdfs = new Dictionary<int, AdditionalFile>(),
            AdditionalFiles = new Dictionary<int, AdditionalFile>(),
            Groups = new ConcurrentDictionary<string, Group>()
        });

        // Many rows arrive for each lamp, so the link is made only the first time this article
        // meets this lamp. Without the check, both lists would gain a duplicate for every row.
        // UsedInArticles is appended only inside this branch, which keeps the two sides in step.
        if (!article.Lamps.Contains(lamp))
        {
            article.Lamps.Add(lamp);
            lamp.UsedInArticles.Add(article);
        }

        ReadValue(searchRow, lamp);
    }

    /// <summary>
    /// Dispatches on the row's category and writes exactly one target, ignoring any category not
    /// listed. Scalar properties are overwritten, so the last row for a category wins, while the
    /// dictionaries keep the first entry for each key. ValueOrDefault yields the type's default
    /// when the optional is empty, so a row that lacks the expected field sets null or zero rather
    /// than failing.
    /// </summary>
    private static void ReadValue(SearchRow searchRow, Lamp lamp)
    {
        switch (searchRow.Category)
        {
            case SearchCategories.CAT_TYPE_LAMP:
                // The same category code means different things for different entities: here it
                // feeds Power, whereas ModuleFactory reads it as TotalLoad.
                lamp.Power = searchRow.Numeric.ValueOrDefault();
                break;
            case SearchCategories.CAT_ASSORTED:
                // Takes the row's NodeId rather than its Value or Numeric; the same holds for the
                // other NodeId-based fields below, such as DescriptionId, ColorIndex and the two
                // ballasts.
                lamp.Ldc = searchRow.NodeId.ValueOrDefault();
                break;
            case SearchCategories.CAT_DC_LAMP_TYPE:
                lamp.DCLampType = searchRow.Value.ValueOrDefault();
                break;
            case SearchCategories.CAT_NAME:
                lamp.Name = searchRow.Value.ValueOrDefault();
                break;
            case SearchCategories.CAT_NUMMER:
                lamp.Number = searchRow.Value.ValueOrDefault();
                break;
            case SearchCategories.CAT_DESC:
                lamp.DescriptionText = searchRow.Value.ValueOrDefault();
                break;
            case SearchCategories.CatDescSource:
                lamp.DescriptionId = searchRow.NodeId.ValueOrDefault();
                break;
            case SearchCategories.CAT_FLUX:
                lamp.Flux = searchRow.Numeric.ValueOrDefault();
                break;
            case SearchCategories.CAT_CIE_NORM:
                lamp.ILCOS = searchRow.Value.ValueOrDefault();
                break;
            case SearchCategories.CAT_ZVEI_CODE:
                lamp.Zvei = searchRow.GetStringValue();
                break;
            case SearchCategories.CAT_FIRM:
                lamp.Manufacturer = searchRow.Value.ValueOrDefault();
                break;
            case SearchCategories.CAT_LM_PER_WM:
                lamp.Efficacy = searchRow.Numeric.ValueOrDefault();
                break;
            case SearchCategories.CatAlternativedBase:
                lamp.Socket = searchRow.Value.ValueOrDefault();
                break;
            case SearchCategories.CAT_LIGHTCOLOUR:
                lamp.Color = searchRow.Value.ValueOrDefault();
                break;
            case SearchCategories.CAT_COLOURTEM:
                lamp.ColorTemperature = searchRow.Value.ValueOrDefault();
                break;
            case SearchCategories.CAT_INDEX:
                lamp.ColorIndex = searchRow.NodeId.ValueOrDefault();
                break;
            case SearchCategories.CAT_HALF_SPREAD_DIVERG:
                lamp.HalfSpreadDivergence = searchRow.Numeric.ValueOrDefault();
                break;
            case SearchCategories.CatRatedUtilityFrequency:
                lamp.UtilityFrequency = searchRow.Value.ValueOrDefault();
                break;
            case SearchCategories.CatIntegratedBallast:
                lamp.IntegratedBallast = searchRow.NodeId.ValueOrDefault();
                break;
            case SearchCategories.CatRequiredBallast:
                lamp.RequiredBallast = searchRow.NodeId.ValueOrDefault();
                break;
            case SearchCategories.CatProductPicture:
                lamp.ProductPictureID = searchRow.NodeId.ValueOrDefault();
                break;
            case SearchCategories.CatSizeL:
                lamp.Length = searchRow.Numeric.ValueOrDefault();
                break;
            case SearchCategories.CatSizeW:
                lamp.Width = searchRow.Numeric.ValueOrDefault();
                break;
            case SearchCategories.CatSizeH:
                lamp.Height = searchRow.Numeric.ValueOrDefault();
                break;
            case SearchCategories.CatLifetime:
                lamp.LifeTime = searchRow.Numeric.ValueOrDefault();
                break;
            case SearchCategories.CAT_VOLTAGE:
                lamp.Voltage = searchRow.Numeric.ValueOrDefault();
                break;
            // All fifty numbered info, picture, PDF and file categories share one path, which
            // first reads the slot number from the enum name.
            case SearchCategories.AdditionalInfo1:
            case SearchCategories.AdditionalInfo2:
            case SearchCategories.AdditionalInfo3:
            case SearchCategories.AdditionalInfo4:
            case SearchCategories.AdditionalInfo5:
            case SearchCategories.AdditionalInfo6:
            case SearchCategories.AdditionalInfo7:
            case SearchCategories.AdditionalInfo8:
            case SearchCategories.AdditionalInfo9:
            case SearchCategories.AdditionalInfo10:
            case SearchCategories.AdditionalInfo11:
            case SearchCategories.AdditionalInfo12:
            case SearchCategories.AdditionalInfo13:
            case SearchCategories.AdditionalInfo14:
            case SearchCategories.AdditionalInfo15:
            case SearchCategories.AdditionalInfo16:
            case SearchCategories.AdditionalInfo17:
            case SearchCategories.AdditionalInfo18:
            case SearchCategories.AdditionalInfo19:
            case SearchCategories.AdditionalInfo20:
            case SearchCategories.AdditionalPicture1:
            case SearchCategories.AdditionalPicture2:
            case SearchCategories.AdditionalPicture3:
            case SearchCategories.AdditionalPicture4:
            case SearchCategories.AdditionalPicture5:
            case SearchCategories.AdditionalPicture6:
            case SearchCategories.AdditionalPicture7:
            case SearchCategories.AdditionalPicture8:
            case SearchCategories.AdditionalPicture9:
            case SearchCategories.AdditionalPicture10:
            case SearchCategories.AdditionalPDF1:
            case SearchCategories.AdditionalPDF2:
            case SearchCategories.AdditionalPDF3:
            case SearchCategories.AdditionalPDF4:
            case SearchCategories.AdditionalPDF5:
            case SearchCategories.AdditionalPDF6:
            case SearchCategories.AdditionalPDF7:
            case SearchCategories.AdditionalPDF8:
            case SearchCategories.AdditionalPDF9:
            case SearchCategories.AdditionalPDF10:
            case SearchCategories.AdditionalFile1:
            case SearchCategories.AdditionalFile2:
            case SearchCategories.AdditionalFile3:
            case SearchCategories.AdditionalFile4:
            case SearchCategories.AdditionalFile5:
            case SearchCategories.AdditionalFile6:
            case SearchCategories.AdditionalFile7:
            case SearchCategories.AdditionalFile8:
            case SearchCategories.AdditionalFile9:
            case SearchCategories.AdditionalFile10:
                var catName = searchRow.Category.ToString();
                // Keeps only the digits of the enum name and parses them, so AdditionalPicture3
                // gives 3 and AdditionalInfo12 gives 12. A name without digits fails TryParse and
                // yields 0, which skips the file dictionaries below.
                var additionalId = int.TryParse(new string(catName.Where(Char.IsNumber).ToArray()), out var id) ? id : 0;
                if (additionalId > 0)
                {
                    // Pairs the row's text value with its node id. The object is built for every
                    // numbered category, but the AdditionalInfo names match none of the prefixes
                    // below and so store nothing here.
                    var additionalFile = new AdditionalFile(searchRow.Value.ValueOrDefault(), searchRow.NodeId.ValueOrDefault());
                    switch (catName)
                    {
                        // The prefix picks the dictionary, and ordinal comparison keeps the match
                        // exact and culture-independent. The ContainsKey guard keeps the first
                        // file for a slot and drops later ones, where Add would otherwise throw on
                        // the duplicate key.
                        case string _ when catName.StartsWith("AdditionalPicture", StringComparison.Ordinal):
                            if (!lamp.AdditionalPictures.ContainsKey(additionalId))
                                lamp.AdditionalPictures.Add(additionalId, additionalFile);
                            break;
                        case string _ when catName.StartsWith("AdditionalPDF", StringComparison.Ordinal):
                            if (!lamp.AdditionalPdfs.ContainsKey(additionalId))
                                lamp.AdditionalPdfs.Add(additionalId, additionalFile);
                            break;
                        case string _ when catName.StartsWith("AdditionalFile", StringComparison.Ordinal):
                            if (!lamp.AdditionalFiles.ContainsKey(additionalId))
                                lamp.AdditionalFiles.Add(additionalId, additionalFile);
                            break;
                    }
                }

                // Every numbered category, pictures, PDFs and files included, is also recorded in
                // AdditionalInfos under its enum name, again keeping only the first value.
                if (!lamp.AdditionalInfos.ContainsKey(searchRow.Category.ToString()))
                    lamp.AdditionalInfos.Add(searchRow.Category.ToString(), searchRow.GetStringValue());
                break;
            case SearchCategories.CatCategoryString:
                // Here the key comes from the row's own CategoryString, so free-form categories
                // share AdditionalInfos with the enum-named ones. A name equal to an existing key
                // is dropped.
                if (!lamp.AdditionalInfos.ContainsKey(searchRow.CategoryString))
                    lamp.AdditionalInfos.Add(searchRow.CategoryString, searchRow.GetStringValue());
                break;
            case SearchCategories.CatEanGtin:
                lamp.EanGtin = searchRow.GetStringValue();
                break;
            case SearchCategories.CatUsesAbsolutePhotometry:
                // Any positive number counts as true, so 2 gives true, whereas LeoFactory's
                // similar flags accept only exactly 1.
                lamp.IsAbsolutePhotometry = searchRow.Numeric.ValueOrDefault() > 0;
                break;
            case SearchCategories.CAT_TIME_OF_EDIT:
                lamp.UserTimeStamp = searchRow.Value.ValueOrDefault();
                break;
            case SearchCategories.TIME_OF_MOD:
                lamp.LastModifiedTimeStamp = searchRow.Value.ValueOrDefault();
                break;
        }
    }
}
