/*
 * Builds Article objects from search-table rows. GetOrCreateArticle hands out one shared Article
 * per node id from a concurrent dictionary, with its collections already created. ReadArticle is
 * then called once per row and routes the row, by its category, into one of four places: a single
 * field, a list, a keyed dictionary or, for mounting categories, MountingFactory. Single fields
 * take the value of the last row read, lists keep every row, and the keyed dictionaries keep the
 * first row per key. The list cases call Add without checking for null, so an Article must come
 * from GetOrCreateArticle, or carry the same collections, before ReadArticle sees it.
 */
using System.Collections.Concurrent;
using Dial.Catalogues.SearchTableRx;
using Dial.PlugInComponents.Model;
using Optional.Unsafe;
using SearchTableWorksEnums;

namespace Dial.PlugInComponents.Factories;

/// <summary>
/// Turns search-table rows into Article fields; each row sets, appends or inserts exactly one piece
/// of data, chosen by its category.
/// </summary>
public static class ArticleFactory
{
    /// <summary>
    /// Returns the one shared Article for a node id, creating it on first request; every collection
    /// starts empty so later row handlers can append without null checks.
    /// </summary>
    public static Article GetOrCreateArticle(ConcurrentDictionary<int, Article> articles, int articleNodeId,
        Database database)
    {
        // GetOrAdd may run the factory on several threads at once for the same id, but only one
        // resulting Article is stored and returned to all callers, so no rows are lost to a
        // discarded instance.
        var result = articles.GetOrAdd(articleNodeId, _ => new Article
        {
            NodeId = articleNodeId,
            Database = database,
            MountingTypes = new List<Mounting>(),
            ProductTypeName = new List<string>(),
            AdditionalInfos = new Dictionary<string, string>(),
            AdditionalPictures = new Dictionary<int, AdditionalFile>(),
            AdditionalPdfs = new Dictionary<int, AdditionalFile>(),
            AdditionalFiles = new Dictionary<int, AdditionalFile>(),
            Groups = new ConcurrentDictionary<string, Group>(),
            DCMountingPlace = new List<DcItem>(),
            DCMountingType = new List<DcItem>(),
            DCAdjustability = new List<DcItem>(),
            DCShape = new List<DcItem>(),
            DCProtection = new List<DcItem>(),
            DCControlable = new List<DcItem>(),
            DCLightDistribution = new List<DcItem>(),
            Equipments = new List<Equipment>(),
            Lamps = new List<Lamp>(),
            Regions = new List<Region>(),
            Sockets = new List<string>(),
            LumDistType = new List<string>(),
            ControlGear = new List<string>(),
            Leos = new List<Leo>(),
            Lor = new List<double>(),
            Ugr = new List<double>(),
            AccessoryCombis = new List<AccessoryCombi>(),
            Accessories = new List<Accessory>(),
            Application = new List<LumSearchAttribute>(),
            IntegratedSensors = new List<LumSearchAttribute>(),
            ImpressionOfSurface = new List<LumSearchAttribute>(),
            HousingColors = new List<LumSearchAttribute>(),
            LSLabel = new List<LumSearchAttribute>(),
            LSSketch = new List<int>(),
            Modules = new List<Module>(),
            EmergencyPowerSupply = new List<string>(),
            Voltages = new List<string>()
        });

        // Every caller asking for the same id gets this stored object, so rows read for that id
        // accumulate on one Article. The database argument is used only when the entry is first
        // created, so a later call with a different Database leaves the stored Article's Database
        // unchanged.
        return result;
    }

    /// <summary>
    /// Applies a single row to the article; categories not listed are ignored, so rows for other
    /// node kinds can be passed through without filtering.
    /// </summary>
    public static void ReadArticle(Article article, SearchRow searchRow)
    {
        // The switch has no default, so a category without a case changes nothing. Row order
        // matters: a plain assignment keeps only the last row's value, while an Add keeps all
        // rows.
        switch (searchRow.Category)
        {
            // Name comes from GetStringValue rather than Value.ValueOrDefault(), so this case
            // takes whatever string form that helper gives the row.
            case SearchCategories.Article_or_Node:
                article.Name = searchRow.GetStringValue();
                break;
            case SearchCategories.Number:
                // Optional values that are absent become the type default (null for strings, 0 for
                // numbers), which overwrites any earlier value for the same field.
                article.Number = searchRow.Value.ValueOrDefault();
                break;
            case SearchCategories.LDCIllustrationLink:
                // The NodeId is read without a HasValue check, so an absent id and a real id of 0
                // both end up as 0 here and in Picture and DescriptionId.
                article.Ldc = searchRow.NodeId.ValueOrDefault();
                break;
            case SearchCategories.Picture:
                article.Picture = searchRow.NodeId.ValueOrDefault();
                break;
            // Ausschreibungstext fills DescriptionText, while Ausschreibungstext_Nr below fills
            // TenderText; the two categories write separate fields.
            case SearchCategories.Ausschreibungstext:
                article.DescriptionText = searchRow.Value.ValueOrDefault();
                break;
            // DescriptionId takes the row's NodeId, not its text, and is set independently of
            // DescriptionText above.
            case SearchCategories.OutputBox_description:
                article.DescriptionId = searchRow.NodeId.ValueOrDefault();
                break;
            case SearchCategories.Ausschreibungstext_Nr:
                article.TenderText = searchRow.Value.ValueOrDefault();
                break;
            case SearchCategories.DCMountingPlace:
                // List categories accumulate, so a category that repeats on several rows keeps
                // every entry in arrival order.
                article.DCMountingPlace.Add(GetDcItem(searchRow));
                break;
            case SearchCategories.DCMountingType:
                article.DCMountingType.Add(GetDcItem(searchRow));
                break;
            // The target lists do not share the category's name here (DCMounting3 fills
            // DCAdjustability) or for DCOp (which fills DCControlable), so a search by field name
            // will not find these categories.
            case SearchCategories.DCMounting3:
                article.DCAdjustability.Add(GetDcItem(searchRow));
                break;
            case SearchCategories.DCShape:
                article.DCShape.Add(GetDcItem(searchRow));
                break;
            case SearchCategories.DCProtection:
                article.DCProtection.Add(GetDcItem(searchRow));
                break;
            case SearchCategories.DCOp:
                article.DCControlable.Add(GetDcItem(searchRow));
                break;
            case SearchCategories.DCLightDistribution:
                article.DCLightDistribution.Add(GetDcItem(searchRow));
                break;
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
            case SearchCategories.AdditionalPicture11:
            case SearchCategories.AdditionalPicture12:
            case SearchCategories.AdditionalPicture13:
            case SearchCategories.AdditionalPicture14:
            case SearchCategories.AdditionalPicture15:
            case SearchCategories.AdditionalPicture16:
            case SearchCategories.AdditionalPicture17:
            case SearchCategories.AdditionalPicture18:
            case SearchCategories.AdditionalPicture19:
            case SearchCategories.AdditionalPicture20:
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
            case SearchCategories.AdditionalFile11:
            case SearchCategories.AdditionalFile12:
            case SearchCategories.AdditionalFile13:
            case SearchCategories.AdditionalFile14:
            case SearchCategories.AdditionalFile15:
            case SearchCategories.AdditionalFile16:
            case SearchCategories.AdditionalFile17:
            case SearchCategories.AdditionalFile18:
            case SearchCategories.AdditionalFile19:
            case SearchCategories.AdditionalFile20:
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
            case SearchCategories.AdditionalPDF11:
            case SearchCategories.AdditionalPDF12:
            case SearchCategories.AdditionalPDF13:
            case SearchCategories.AdditionalPDF14:
            case SearchCategories.AdditionalPDF15:
            case SearchCategories.AdditionalPDF16:
            case SearchCategories.AdditionalPDF17:
            case SearchCategories.AdditionalPDF18:
            case SearchCategories.AdditionalPDF19:
            case SearchCategories.AdditionalPDF20:
                // The slot number comes from the enum name itself, e.g. AdditionalPDF12 gives "12"
                // and slot 12, so renaming these enum members changes the key.
                var categoryString = searchRow.Category.ToString();
                // Digits are collected from anywhere in the name and joined. For
                // AdditionalPicture20 this gives "20", which parses to 20; an empty result fails
                // TryParse, and "0" is rejected by the > 0 test.
                var number = new string(categoryString.Where(char.IsNumber).ToArray());
                // A name without digits would fail to parse, so such a row only reaches
                // AdditionalInfos below.
                if (int.TryParse(number, out var numberParsed) && numberParsed > 0)
                {
                    // The file entry is built before the prefix is checked. Unlike GetDcItem, a
                    // missing NodeId becomes 0 here, and a missing Value becomes null.
                    var fileAttr = new AdditionalFile(searchRow.Value.ValueOrDefault(), searchRow.NodeId.ValueOrDefault());
                    // The prefix picks the target dictionary; all three prefixes must stay
                    // distinct, since a name matching none adds no file entry.
                    if (categoryString.StartsWith("AdditionalPicture", StringComparison.Ordinal))
                    {
                        // The first row for a slot wins; later duplicates are dropped instead of
                        // letting Dictionary.Add throw.
                        if (!article.AdditionalPictures.ContainsKey(numberParsed))
                        {
                            // Pictures, PDFs and files use three separate dictionaries, so
                            // AdditionalPicture3 and AdditionalPDF3 both keep an entry under key 3
                            // without clashing.
                            article.AdditionalPictures.Add(numberParsed, fileAttr);
                        }
                    }
                    else if (categoryString.StartsWith("AdditionalPDF", StringComparison.Ordinal))
                    {
                        if (!article.AdditionalPdfs.ContainsKey(numberParsed))
                        {
                            // Same first-row-wins rule as for pictures: a second AdditionalPDF5
                            // row leaves the first file in place.
                            article.AdditionalPdfs.Add(numberParsed, fileAttr);
                        }
                    }
                    else if (categoryString.StartsWith("AdditionalFile", StringComparison.Ordinal))
                    {
                        if (!article.AdditionalFiles.ContainsKey(numberParsed))
                        {
                            // The key range follows the enum names listed above, 1 to 20 for each
                            // prefix.
                            article.AdditionalFiles.Add(numberParsed, fileAttr);
                        }
                    }
                }

                // The raw string is also kept under the full category name, again keeping only the
                // first occurrence.
                if (!article.AdditionalInfos.ContainsKey(categoryString))
                {
                    // Keys here are enum names such as AdditionalPicture3. They share the
                    // dictionary with the Artikel_string entries keyed by CategoryString, so if
                    // both produce the same key, whichever row comes first keeps it.
                    article.AdditionalInfos.Add(categoryString, searchRow.GetStringValue());
                }

                break;
            case SearchCategories.Artikel_string:
                // Like the additional-file case, only the first row for a CategoryString is kept.
                if (!article.AdditionalInfos.ContainsKey(searchRow.CategoryString))
                {
                    // The key is the row's own CategoryString, not the enum name, so many distinct
                    // string attributes can arrive under this one category.
                    article.AdditionalInfos.Add(searchRow.CategoryString, searchRow.GetStringValue());
                }
                break;
            case SearchCategories.Sortierung:
                // Convert.ToInt32 rounds to the nearest even integer at .5 (2.5 gives 2, 3.5 gives
                // 4) and throws OverflowException outside the int range.
                article.SortNo = Convert.ToInt32(searchRow.Numeric.ValueOrDefault());
                break;
            case SearchCategories.LightsourceName:
                article.LightSourceName = searchRow.Value.ValueOrDefault();
                break;
            case SearchCategories.ProductType:
                // ProductType is stored as the raw numeric value, while ProductTypeName below
                // accumulates names in a list.
                article.ProductType = searchRow.Numeric.ValueOrDefault();
                break;
            case SearchCategories.ProductTypeName:
                // A row with no Value still adds an entry, null, so the list count equals the
                // number of ProductTypeName rows read.
                article.ProductTypeName.Add(searchRow.Value.ValueOrDefault());
                break;
            case SearchCategories.NrLamps:
                article.NrLamps = searchRow.Numeric.ValueOrDefault();
                break;
            case SearchCategories.NrLeos:
                article.NrLeos = searchRow.Numeric.ValueOrDefault();
                break;
            case SearchCategories.UserTimestamp:
                article.UserTimeStamp = searchRow.Value.ValueOrDefault();
                break;
            case SearchCategories.IK:
                article.IkRating = searchRow.Value.ValueOrDefault();
                break;
            case SearchCategories.ApplianceClass:
                article.ApplianceClass = searchRow.Value.ValueOrDefault();
                break;
            case SearchCategories.NominalVoltage:
                article.NominalVoltage = searchRow.Value.ValueOrDefault();
                break;
            case SearchCategories.Update_Guid:
                article.UpdateGuid = searchRow.Value.ValueOrDefault();
                break;
            case SearchCategories.Sockettype:
                // Sockets, LumDistType, ControlGear, EmergencyPowerSupply and Voltages accumulate
                // GetStringValue results, one entry per row, without removing duplicates.
                article.Sockets.Add(searchRow.GetStringValue());
                break;
            case SearchCategories.LumType:
                article.LumDistType.Add(searchRow.GetStringValue());
                break;
            case SearchCategories.LengthOfRod:
                // The dimensional fields take the numeric value directly; an absent value stores
                // 0, which cannot be told apart from a real 0.
                article.Length = searchRow.Numeric.ValueOrDefault();
                break;
            case SearchCategories.Width:
                article.Width = searchRow.Numeric.ValueOrDefault();
                break;
            case SearchCategories.Height:
                article.Height = searchRow.Numeric.ValueOrDefault();
                break;
            case SearchCategories.Diameter:
                article.Diameter = searchRow.Numeric.ValueOrDefault();
                break;
            case SearchCategories.Installation_length:
                article.InstallationLength = searchRow.Numeric.ValueOrDefault();
                break;
            case SearchCategories.Installation_width:
                article.InstallationWidth = searchRow.Numeric.ValueOrDefault();
                break;
            case SearchCategories.Installation_depth:
                article.InstallationDepth = searchRow.Numeric.ValueOrDefault();
                break;
            case SearchCategories.Installation_diameter:
                article.InstallationDiameter = searchRow.Numeric.ValueOrDefault();
                break;
            case SearchCategories.IntegratedDigitalLampWEB4:
                // Only an exact numeric 1 counts as true; 0, 2 or a missing value all give false.
                article.ControlGearIntegrated = searchRow.Numeric.ValueOrDefault() == 1;
                break;
            case SearchCategories.ControlGear:
                article.ControlGear.Add(searchRow.GetStringValue());
                break;
            case SearchCategories.Weight:
                article.Weight = searchRow.Numeric.ValueOrDefault();
                break;
            case SearchCategories.LengthOfPendant:
                article.PendantLength = searchRow.Numeric.ValueOrDefault();
                break;
            case SearchCategories.Tiltable:
                // Same exact-1 rule as ControlGearIntegrated: a stored 1.0 gives true, while 0.999
                // or 2 gives false.
                article.Tiltable = searchRow.Numeric.ValueOrDefault() == 1;
                break;
            case SearchCategories.Max_double_tilt:
                // MaxTiltAngle is stored independently of Tiltable, so an angle can be set while
                // Tiltable is false.
                article.MaxTiltAngle = searchRow.Numeric.ValueOrDefault();
                break;
            case SearchCategories.EnergyLabelBulbMin:
                article.EnergyLabelBulbMin = searchRow.GetStringValue();
                break;
            case SearchCategories.EnergyLabelBulbMax:
                article.EnergyLabelBulbMax = searchRow.GetStringValue();
                break;
            case SearchCategories.EAN:
                article.EanNumber = searchRow.GetStringValue();
                break;
            case SearchCategories.ArticleStatus:
                // The numeric status is a bit field decoded into four independent flags.
                SetArticleStatus(article, Convert.ToInt32(searchRow.Numeric.ValueOrDefault()));
                break;
            case SearchCategories.TimestampLastModified:
                article.LastModifiedTimeStamp = searchRow.Value.ValueOrDefault();
                break;
            case SearchCategories.LampLoss:
                // LampLoss rows feed the Lor list and UGR rows feed the Ugr list; both keep every
                // value, including 0 for rows with no numeric.
                article.Lor.Add(searchRow.Numeric.ValueOrDefault());
                break;
            case SearchCategories.UGR:
                article.Ugr.Add(searchRow.Numeric.ValueOrDefault());
                break;
            case SearchCategories.Lightstream:
            // Both categories write the same two fields, so whichever such row is read last
            // determines TotalFlux and Flux.
            case SearchCategories.TotalFlux:
                article.TotalFlux = searchRow.Numeric.ValueOrDefault();
                // TotalFlux and Flux always hold the same number after this case, because both
                // read the one row.
                article.Flux = searchRow.Numeric.ValueOrDefault();
                break;
            case SearchCategories.Power:
                article.Power = searchRow.Numeric.ValueOrDefault();
                break;
            case SearchCategories.EnergyLabelLEDClass:
                article.EnergyLabelLedClass = searchRow.GetStringValue();
                break;
            case SearchCategories.EnergyLabelSoldWithBulb:
                article.EnergyLabelSoldWithBulb = searchRow.GetStringValue();
                break;
            case SearchCategories.Mounting0:
            case SearchCategories.Mounting1:
            case SearchCategories.Mounting2:
            case SearchCategories.Teleskop:
                // All mounting-related categories are delegated together so their rows are
                // combined in one place.
                MountingFactory.AddMountingInformation(article, searchRow);
                break;
            case SearchCategories.applicationsID:
                // These five attribute lists use GetLumSearchAttribute, so a row without a node id
                // builds its attribute with the name-only constructor.
                article.Application.Add(GetLumSearchAttribute(searchRow));
                break;
            case SearchCategories.IntegratedSensorsID:
                article.IntegratedSensors.Add(GetLumSearchAttribute(searchRow));
                break;
            case SearchCategories.SurfaceID:
                article.ImpressionOfSurface.Add(GetLumSearchAttribute(searchRow));
                break;
            case SearchCategories.HousingColorsID:
                article.HousingColors.Add(GetLumSearchAttribute(searchRow));
                break;
            case SearchCategories.LSLabel:
                article.LSLabel.Add(GetLumSearchAttribute(searchRow));
                break;
            case SearchCategories.TemperatureFrom:
                // TemperatureFrom and TemperatureTo come from separate rows, and neither is
                // checked against the other.
                article.TemperatureFrom = searchRow.Numeric.ValueOrDefault();
                break;
            case SearchCategories.TemperatureTo:
                article.TemperatureTo = searchRow.Numeric.ValueOrDefault();
                break;
            case SearchCategories.LSPicture:
                // LSPicture rows fill LSSketch, and unlike the attribute lists a missing NodeId is
                // added as 0.
                article.LSSketch.Add(searchRow.NodeId.ValueOrDefault());
                break;
            case SearchCategories.NrDataItems:
                // This uses the same Convert.ToInt32 conversion as SortNo, with the same rounding
                // and overflow behavior, whereas NrLamps and NrLeos keep the numeric value
                // unconverted.
                article.NrDataItems = Convert.ToInt32(searchRow.Numeric.ValueOrDefault());
                break;
            case SearchCategories.FirstDataItemWithLeoSizeInMeter:
                // The meter and millimeter variants are stored as separate strings, and no
                // conversion happens between them.
                article.FirstDataItemWithLeoSizeInMeter = searchRow.GetStringValue();
                break;
            case SearchCategories.FirstDataItemWithLeoSizeInMillimeter:
                article.FirstDataItemWithLeoSizeInMillimeter = searchRow.GetStringValue();
                break;
            case SearchCategories.EmergencyPowerSupply:
                article.EmergencyPowerSupply.Add(searchRow.GetStringValue());
                break;
            case SearchCategories.Voltage:
                article.Voltages.Add(searchRow.GetStringValue());
                break;
        }
    }

    /// <summary>
    /// Uses the node-id constructor only when the row has a node id, so a missing id is not turned
    /// into 0.
    /// </summary>
    private static DcItem GetDcItem(SearchRow searchRow)
    {
        // When NodeId is present but Value is absent, the item is still built, with a null name.
        return searchRow.NodeId.HasValue
            ? new DcItem(searchRow.Value.ValueOrDefault(),
                searchRow.NodeId.ValueOrDefault())
            : new DcItem(searchRow.Value.ValueOrDefault());
    }

    /// <summary>
    /// Follows the same rule as GetDcItem: the two-argument constructor is used only when the row
    /// has a node id, so an absent id is never passed as 0.
    /// </summary>
    private static LumSearchAttribute GetLumSearchAttribute(SearchRow searchRow)
    {
        return searchRow.NodeId.HasValue
            ? new LumSearchAttribute(searchRow.Value.ValueOrDefault(),
                searchRow.NodeId.ValueOrDefault())
            : new LumSearchAttribute(searchRow.Value.ValueOrDefault());
    }

    /// <summary>
    /// Bit 1 means next upgrade, 2 next update, 4 special luminaire, 8 untested; e.g. status 10 (8
    /// + 2) sets UseInNextUpdate and Untested only. Higher bits are ignored.
    /// </summary>
    private static void SetArticleStatus(Article article, int status)
    {
        // Each status row assigns all four flags, so a later row replaces earlier ones rather than
        // adding to them; status 0 clears all four. A negative status such as -1 has every low bit
        // set in two's complement and turns all four on.
        article.UseInNextUpgrade = (status & 1) == 1;
        article.UseInNextUpdate = (status & 2) == 2;
        article.SpecialLuminaire = (status & 4) == 4;
        article.Untested = (status & 8) == 8;
    }
}
