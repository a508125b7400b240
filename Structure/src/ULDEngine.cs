/*
 * Turns the in-memory luminaire structure (articles, geometry combis, equipment, lamps, filters)
 * into a ULD product and delivers it to a project, to a file or as a byte array. The Get* methods
 * walk GeometryCombi trees and group geometries into DataItem and LEO objects for the build step.
 * Other helpers take light-emitting-object shape, size, position and rotation either from M3D/M4D
 * model files or from the structure itself and write them onto ULD objects, and AddFilter attaches
 * filter spectra through the product's FilterController. Each public Create entry point first
 * rejects articles whose LEO photometry integrates to zero or NaN flux, unless invalid
 * photometries are allowed. Errors go through WriteUldLog, which appends to a log file and tags
 * the exception so outer catch blocks do not log it twice. Static settings such as UseM3DToolBox
 * and MinErrorClassToLog are shared by every caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CSpectrumUtilities;
using Structure.ULDAccessories;
using System.Reflection;
using System.IO;
using Dial.Dialux.M3DToolBox;
using Dial.Dialux.UnifiedLuminaireData;
using Structure.PhotometryCorrection.Implementation;

namespace Structure
{
    public static partial class ULDEngine
    {
        /// <summary>
        /// Exposed read-only through MinRequiredDLXVersion at the end of the class.
        /// </summary>
        private const string MinRequiredDlx = "4.8.0.0";
        public static bool AutoGenerateHashedId { get; set; } = true;
        /// <summary>
        /// When false, GetLeoGeometryValuesFromM3D and GetLeoGeometryValuesFromM4D return empty
        /// dictionaries without opening the model file; it has no initializer, so the static
        /// constructor is what turns it on.
        /// </summary>
        public static bool UseM3DToolBox { get; set; }

        /// <summary>
        /// Runs once before the class is first used and sets both property-writing switches and
        /// UseM3DToolBox to true; because they are static, any value a caller sets afterwards holds
        /// for every later build.
        /// </summary>
        static ULDEngine()
        {
            WriteUserDefinedProperties = true;
            WriteAccessoryProperties = true;
            UseM3DToolBox = true;
        }

        #region Get different structure types from its respective GeometryCombi object
        /// <summary>
        /// Search a Filter in a GeometryCombi object.
        /// </summary>
        /// <returns>Returns the first Filter object found, or null.</returns>
        private static Filter GetFilter(GeometryCombi geoCombi)
        {
            // Matches on NodeSubType only and stops at the first match, so further filters in the
            // same combi are ignored, and filters inside GeometryOptionals are never seen here.
            foreach (Geometry geo in geoCombi.Geometries)
            {
                // The cast goes through object, so it compiles whatever the relation between
                // Geometry and Filter is, and throws InvalidCastException at run time if the
                // matched geometry is not a Filter.
                if (geo.NodeSubType == (int)StructureEnums.GeometrySubType.Filter)
                    return (Filter)(object)geo;
            }
            return null;
        }

        /// <summary>
        /// Search a Lamp or Module and an Equipment in a GeometryCombi object.
        /// </summary>
        /// <returns>Returns a LampData object that contains an Equipment and a Lamp or Module object.</returns>
        private static LampData GetLampData(GeometryCombi geoCombi)
        {
            // Passes throwException true, so an incomplete combi raises ArgumentException instead
            // of returning null.
            return GetLampData(geoCombi, true);
        }

        /// <summary>
        /// Search a Lamp or Module and an Equipment in a GeometryCombi object.
        /// </summary>
        /// <returns>Returns a LampData object that contains an Equipment and a Lamp or Module object.</returns>
        private static LampData GetLampData(GeometryCombi geoCombi, bool throwException)
        {
            // Equipment and lamps are recognised by NodeSubType but modules by NodeType; when
            // several of one kind occur, the last one found wins.
            LampData data = new LampData();

            foreach (Geometry geo in geoCombi.Geometries)
            {
                if (geo.NodeSubType == (int)StructureEnums.GeometrySubType.Equipment)
                    data.Equip = (Equipment)(object)geo;

                if (geo.NodeSubType == (int)StructureEnums.GeometrySubType.Lamp)
                {
                    // Lamps and modules are flagged LinkOnly as soon as they are found, even if
                    // the method later returns null because no equipment was present.
                    data.Lamp = (LampGeometry)(object)geo;
                    data.Lamp.LinkOnly = true;
                }

                if (geo.NodeType == (int)StructureEnums.GeometryType.Module)
                {
                    data.Module = (Module)(object)geo;
                    data.Module.LinkOnly = true;
                }
            }

            // A result needs an equipment plus at least one lamp or module; for example a combi
            // holding only a lamp yields null or an ArgumentException, depending on
            // throwException.
            if (data.Equip != null && (data.Lamp != null || data.Module != null))
                return data;

            if (throwException)
                throw new ArgumentException("No LampData found");

            return null;
        }

        /// <summary>
        /// This method searches the GeometryCombi to find all its components and return a single LEO object.
        /// It throws an ArgumentException if not all components are found.
        /// </summary>
        public static LEO GetLEO(GeometryCombi geoCombi)
        {
            // Throwing variant; callers that scan many combis use the overload with false instead.
            return GetLEO(geoCombi, true);
        }

        /// <summary>
        /// This method searches the GeometryCombi to find all its components and return a single LEO object.
        /// If not all components are found, it throws or returns null, depending on throwException.
        /// </summary>
        public static LEO GetLEO(GeometryCombi geoCombi, bool throwException)
        {
            LEO leo = new LEO();
            // Starts at -1 and is raised before use, so the first GeometryCombiOptional gets 0,
            // the second 1, and so on.
            int optionalID = -1;

            #region First, search through all single elements
            //Look for an Inner Geometry containing the Light Emitting Surface
            foreach (Geometry geo in geoCombi.Geometries)
            {
                //If a LEO Geometry is found, it will be stored here
                if (geo.NodeSubType == (int)StructureEnums.GeometrySubType.Geometry)
                {
                    // Only the first geometry with subtype Geometry becomes the surface, and the
                    // cast assumes it is a PhotometricGeometry.
                    leo.LightEmittingSurface = (PhotometricGeometry)(object)geo;
                    break;
                }
            }

            //Look for a single Filter
            leo.Filter = GetFilter(geoCombi);
            #endregion

            #region Now, search through all optional elements
            // Optional filters are picked by run-time type with as, unlike the single filter,
            // which GetFilter picks by NodeSubType.
            foreach (GeometryOptional geoOptional in geoCombi.GeometryOptionals)
            {
                foreach (Geometry geo in geoOptional.Geometries)
                {
                    Filter filter = geo as Filter;

                    if (filter != null)
                        leo.FilterOptionals.Add(filter);
                }
            }

            // Each direct sub-combi is first tried as a complete equipment-plus-lamp unit; the
            // first one that qualifies becomes the mandatory LampData and ends the loop, so later
            // sub-combis are not examined at all, not even for optional lamps.
            foreach (GeometryCombi subCombi in geoCombi.GeometryCombis)
            {
                LampData lampData = GetLampData(subCombi, false);

                if (lampData != null)
                {
                    leo.LampData = lampData;
                    break; // No need to keep looking
                }

                //Look for a regular Equipment, then build LampData objects
                Equipment equip = null;

                // A sub-combi without a complete unit can still contribute: its equipment
                // (NodeType and NodeSubType both Equipment, last one wins) is paired with every
                // lamp found in its GeometryOptionals, one LampData per lamp.
                foreach (Geometry geo in subCombi.Geometries)
                {
                    if (geo.NodeType == (int)StructureEnums.GeometryType.Equipment && geo.NodeSubType == (int)StructureEnums.GeometrySubType.Equipment)
                        equip = (Equipment)(object)geo;
                }

                // These equipment-and-optional-lamp pairs get no OptionalID, and their lamps are
                // not flagged LinkOnly, unlike those returned by GetLampData.
                if (equip != null)
                {
                    foreach (GeometryOptional optional in subCombi.GeometryOptionals)
                    {
                        foreach (Geometry geo in optional.Geometries)
                        {
                            if (geo.NodeType == (int)StructureEnums.GeometryType.Equipment && geo.NodeSubType == (int)StructureEnums.GeometrySubType.Lamp)
                            {
                                LampData lampOptionalData = new LampData();
                                lampOptionalData.Equip = equip;
                                lampOptionalData.Lamp = (LampGeometry)(object)geo;
                                leo.LampDataOptionals.Add(lampOptionalData);
                            }
                        }
                    }
                }
            }

            // Each GeometryCombiOptional is one group of alternatives; complete units inside it
            // are tagged with the group's index so later steps can tell the groups apart.
            foreach (GeometryCombiOptional geoComb in geoCombi.GeometryCombiOptionals)
            {
                optionalID++;

                foreach (GeometryCombi subCombi in geoComb.GeometryCombis)
                {
                    // Unlike the loop over direct sub-combis there is no break here: every
                    // qualifying sub-combi in the group is added, and its optional lamps are
                    // collected as well.
                    LampData lampData = GetLampData(subCombi, false);

                    if (lampData != null)
                    {
                        lampData.OptionalID = optionalID;
                        leo.LampDataOptionals.Add(lampData);
                    }

                    //Look for a regular Equipment, then build LampData objects
                    Equipment equip = null;

                    foreach (Geometry geo in subCombi.Geometries)
                    {
                        if (geo.NodeType == (int)StructureEnums.GeometryType.Equipment && geo.NodeSubType == (int)StructureEnums.GeometrySubType.Equipment)
                            equip = (Equipment)(object)geo;
                    }

                    if (equip != null)
                    {
                        foreach (GeometryOptional optional in subCombi.GeometryOptionals)
                        {
                            foreach (Geometry geo in optional.Geometries)
                            {
                                if (geo.NodeType == (int)StructureEnums.GeometryType.Equipment && geo.NodeSubType == (int)StructureEnums.GeometrySubType.Lamp)
                                {
                                    LampData lampOptionalData = new LampData();
                                    lampOptionalData.Equip = equip;
                                    lampOptionalData.Lamp = (LampGeometry)(object)geo;
                                    leo.LampDataOptionals.Add(lampOptionalData);
                                }
                            }
                        }
                    }
                }
            }
            #endregion

            //And finally, return
            if (leo.LightEmittingSurface != null && (leo.LampData != null || leo.LampDataOptionals.Count > 0))
                return leo;

            // Reached when no surface was found or when neither mandatory nor optional lamp data
            // exists; filters never decide the outcome.
            if (throwException)
                throw new ArgumentException("No LEO found");

            return null;
        }

        /// <summary>
        /// Builds a DataItem object, containing a Geometry and all the LEO. Throws an ArgumentException if not found.
        /// </summary>
        public static DataItem GetDataItem(GeometryCombi geoCombi)
        {
            // Throwing variant; GetUnsortedDataItems uses the non-throwing overload.
            return GetDataItem(geoCombi, true);
        }

        /// <summary>
        /// Builds a DataItem object, containing a Geometry and all the LEO. If not found, it throws or returns null, depending on throwException.
        /// </summary>
        public static DataItem GetDataItem(GeometryCombi geoCombi, bool throwException)
        {
            // The first geometry with subtype DataItem supplies Geo, and each direct sub-combi
            // that forms a LEO is added to LEOList.
            DataItem datItem = new DataItem();

            foreach (Geometry geo in geoCombi.Geometries)
            {
                if (geo.NodeSubType == (int)StructureEnums.GeometrySubType.DataItem)
                {
                    datItem.Geo = geo;
                    break;
                }
            }

            foreach (GeometryCombi subCombi in geoCombi.GeometryCombis)
            {
                // GetLEO is called with throwException false, so this catch only absorbs other
                // failures, such as a failed cast inside it, and the sub-combi is then skipped.
                try
                {
                    LEO leo = GetLEO(subCombi, false);

                    if (leo != null)
                        datItem.LEOList.Add(leo);
                }
                catch
                {
                }
            }

            // Only the DataItem geometry decides success; an item with an empty LEOList is still
            // returned.
            if (datItem.Geo != null)
                return datItem;

            if (throwException)
                throw new ArgumentException("No DataItem found");

            return null;
        }
        #endregion

        /// <summary>
        /// Collects the DataItems of an article together with their LEOs.
        /// </summary>
        /// <returns>Returns a list of DataItem objects</returns>
        public static List<DataItem> GetDataItems(Article article)
        {
            // No sorting is done, so items keep the order in which GetUnsortedDataItems found
            // them.
            return GetUnsortedDataItems(article);
        }

        public static List<DataItem> GetSortedDataItems(Article article)
        {
            // Sorts the items, then each item's LEOs, and within each LEO its optional filters,
            // optional lamp data and module channels, using each list's default comparer; the
            // null-conditional calls skip lists or modules that are absent.
            List<DataItem> result = GetUnsortedDataItems(article);
            result.Sort();

            for (int itemI = 0; itemI < result.Count; itemI++)
            {
                DataItem item = result[itemI];

                if (item != null)
                {
                    item.LEOList.Sort();
                    for (int leoI = 0; leoI < item.LEOList.Count; leoI++)
                    {
                        LEO leo = item.LEOList[leoI];
                        leo.FilterOptionals?.Sort();
                        leo.LampDataOptionals?.Sort();
                        leo.LampData?.Module?.Channels?.Sort();
                    }
                }
            }

            return result;
        }

        private static List<DataItem> GetUnsortedDataItems(Article article)
        {
            List<DataItem> itemList = new List<DataItem>();

            // Every article-level geometry with subtype DataItem becomes its own DataItem without
            // LEOs; other geometries leave datItem.Geo null and the object is dropped.
            foreach (Geometry geo in article.Geometries)
            {
                DataItem datItem = new DataItem();

                if (geo.NodeSubType == (int)StructureEnums.GeometrySubType.DataItem)
                {
                    datItem.Geo = geo;
                }

                if (datItem.Geo != null)
                {
                    itemList.Add(datItem);
                }
            }

            //If only one DataItem was found, it takes all LEOs of the article
            if (itemList.Count == 1)
            {
                // With zero or several article-level DataItems this step is skipped and the
                // article's direct LEOs are attached to no item. Example: one DataItem geometry
                // plus two LEO combis gives one item holding two LEOs.
                foreach (GeometryCombi subCombi in article.GeometryCombis)
                {
                    try
                    {
                        LEO leo = GetLEO(subCombi, false);

                        if (leo != null)
                            itemList[0].LEOList.Add(leo);
                    }
                    catch
                    {
                    }
                }
            }

            // Independently of the step above, each direct sub-combi that holds its own DataItem
            // geometry adds a further item with its nested LEOs, so the result can mix
            // article-level and combi-level items.
            foreach (GeometryCombi subCombi in article.GeometryCombis)
            {
                try
                {
                    DataItem dataItem = GetDataItem(subCombi, false);

                    if (dataItem != null)
                        itemList.Add(dataItem);
                }
                catch
                {
                }
            }

            return itemList;
        }

        /// <summary>
        /// Searches language dependent informations for its default language and stores its language id in a list.
        /// </summary>
        /// <returns>Language ids of default languages.</returns>
        public static List<int> GetCompleteLanguages(BasicObject input)
        {
            // Counts, per language id, how many LangDepInfos mention it, either as their main
            // language or as a translation key, and then returns every id that reaches the highest
            // count.
            List<int> result = new List<int>();
            Dictionary<int, int> languageIdsCount = new Dictionary<int, int>();

            foreach (LanguageDependentInformation langInformation in input.LangDepInfos)
            {
                if (languageIdsCount.ContainsKey(langInformation.LangID))
                    languageIdsCount[langInformation.LangID]++;
                else
                    languageIdsCount[langInformation.LangID] = 1;

                foreach (int translationLang in langInformation.Translations.Keys)
                {
                    if (languageIdsCount.ContainsKey(translationLang))
                        languageIdsCount[translationLang]++;
                    else
                        languageIdsCount[translationLang] = 1;
                }
            }

            // Example: three infos with main language 1, two of them also translated to 2, give
            // counts {1:3, 2:2} and the result [1]. Tied ids are all returned, and with no infos
            // the list is empty because no key exists.
            int maxLangNumber = 0;

            foreach (int langId in languageIdsCount.Keys)
            {
                if (languageIdsCount[langId] > maxLangNumber)
                    maxLangNumber = languageIdsCount[langId];
            }

            foreach (int langId in languageIdsCount.Keys)
            {
                if (languageIdsCount[langId] == maxLangNumber)
                    result.Add(langId);
            }

            return result;
        }

        public static List<int> GetAllLanguageIds(BasicObject obj, bool recursive)
        {
            // The dictionary serves as a set: each language id maps to itself, so repeated ids
            // collapse into one key.
            Dictionary<int, int> languageIds = new Dictionary<int, int>();

            GetAllLanguageIds(obj, recursive, ref languageIds);

            if (languageIds == null)
            {
                return new List<int>();
            }
            else
            {
                return new List<int>(languageIds.Keys);
            }
        }

        public static List<int> GetAllLanguageIds(BasicObject obj)
        {
            // Non-recursive shortcut: only obj's own language information is read, not its
            // sub-nodes.
            return GetAllLanguageIds(obj, false);
        }

        private static void GetAllLanguageIds(BasicObject obj, bool recursive, ref Dictionary<int, int> languageIds)
        {
            // A null obj adds nothing; the dictionary is created if needed and passed by ref, so
            // every recursion level fills the same instance.
            if (obj == null) return;
            if (languageIds == null) languageIds = new Dictionary<int, int>();

            //Build language dictionary
            if (obj is Group)
            {
                // Groups keep their language texts as the Content of numbered entries rather than
                // in LangDepInfos; entries whose Content is not LanguageDependentInformation are
                // skipped.
                foreach (NumberedObject descrLang in ((Group)obj).ContentList)
                {
                    LanguageDependentInformation descrLangInformation = descrLang.Content as LanguageDependentInformation;

                    if (descrLangInformation != null)
                    {
                        languageIds[descrLangInformation.LangID] = descrLangInformation.LangID;

                        foreach (var translation in descrLangInformation.Translations)
                        {
                            languageIds[translation.Key] = translation.Key;
                        }
                    }
                }
            }
            else
            {
                foreach (LanguageDependentInformation descrLangInformation in obj.LangDepInfos)
                {
                    languageIds[descrLangInformation.LangID] = descrLangInformation.LangID;

                    foreach (var translation in descrLangInformation.Translations)
                    {
                        languageIds[translation.Key] = translation.Key;
                    }
                }
            }

            if (recursive)
            {
                // Recursion follows GetSubNodes, keeps only BasicObject children and passes
                // recursive true, so the whole subtree is visited.
                foreach (BasicObject subNode in obj.GetSubNodes().OfType<BasicObject>())
                {
                    GetAllLanguageIds(subNode, true, ref languageIds);
                }
            }
        }

        private static IProductDisp6 CreateUldFromFileContent(File uldFileObject)
        {
            // Builds a ULD product by handing the file's raw bytes to a new ULD creator and
            // casting its result to IProductDisp6.
            return (IProductDisp6)new Dial.Dialux.LuminaireDataTools.ULDCreatorClass().CreateFromSafearray(uldFileObject.BinaryContent);
        }

        private static void OverrideId(IProductDisp6 uldProduct, Article article)
        {
            // The id is a XOR of CRC32 checksums over the article's last-modified date, its name
            // and number in language 0, every mounting's fields and each lamp's name, power, flux
            // and colour temperature. XOR is commutative, so the order of mountings and lamps does
            // not change the result.
            int uldProductId = Dial.Security.Cryptography.CRC32.ComputeInt(article.LastModified.ToLongDateString());
            uldProductId ^= Dial.Security.Cryptography.CRC32.ComputeInt(article.GetName(0));
            uldProductId ^= Dial.Security.Cryptography.CRC32.ComputeInt(article.GetNumber(0));

            List<Mounting> mountingInfos = new List<Mounting>();
            // The main mounting node and the optional mountings are handled alike; null entries,
            // including a missing main node, are skipped in the loop.
            mountingInfos.Add(article.MountingNode);
            if (article.MountingOptionalsNode?.Mountings != null)
                mountingInfos.AddRange(article.MountingOptionalsNode.Mountings);

            foreach (Mounting mountingInfo in mountingInfos)
            {
                if (mountingInfo == null)
                    continue;

                // Numbers are formatted with the invariant culture, so equal values give equal
                // text, and therefore equal checksums, under any machine locale.
                uldProductId ^= Dial.Security.Cryptography.CRC32.ComputeInt(mountingInfo.DefaultDistance.ToString(System.Globalization.CultureInfo.InvariantCulture));
                uldProductId ^= Dial.Security.Cryptography.CRC32.ComputeInt(mountingInfo.DialDefined.ToString(System.Globalization.CultureInfo.InvariantCulture));
                uldProductId ^= Dial.Security.Cryptography.CRC32.ComputeInt(mountingInfo.DialuxMountingType.ToString(System.Globalization.CultureInfo.InvariantCulture));
                uldProductId ^= Dial.Security.Cryptography.CRC32.ComputeInt(mountingInfo.MountingHeight.ToString(System.Globalization.CultureInfo.InvariantCulture));
                uldProductId ^= Dial.Security.Cryptography.CRC32.ComputeInt(mountingInfo.MountingInfoID.ToString(System.Globalization.CultureInfo.InvariantCulture));
                uldProductId ^= Dial.Security.Cryptography.CRC32.ComputeInt(mountingInfo.MountingType.ToString(System.Globalization.CultureInfo.InvariantCulture));
                uldProductId ^= Dial.Security.Cryptography.CRC32.ComputeInt(mountingInfo.ID.ToString(System.Globalization.CultureInfo.InvariantCulture));
                uldProductId ^= Dial.Security.Cryptography.CRC32.ComputeInt(mountingInfo.SortNo.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }

            foreach (LampGeometry geoBase in article.GetLamps())
            {
                uldProductId ^= Dial.Security.Cryptography.CRC32.ComputeInt(geoBase.GetName(0));
                // When a lamp has no LampData, the null-conditional yields a null string, and that
                // null is what ComputeInt receives.
                uldProductId ^= Dial.Security.Cryptography.CRC32.ComputeInt(geoBase.LampData?.Power.ToString(System.Globalization.CultureInfo.InvariantCulture));
                uldProductId ^= Dial.Security.Cryptography.CRC32.ComputeInt(geoBase.LampData?.Flux.ToString(System.Globalization.CultureInfo.InvariantCulture));
                uldProductId ^= Dial.Security.Cryptography.CRC32.ComputeInt(geoBase.LampData?.ColorTemperature.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }

            // Replaces whatever ArticleID the product held before.
            uldProduct.ArticleID = uldProductId;
        }

        [Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called", DiagnosticId = "SYSLIB0011", UrlFormat = "https://aka.ms/dotnet-warnings/SYSLIB0011")]
        private static File CorrectItablesInCaseAbsolutePhotometry(File luminairePhotometryFile, bool ignoreInvalidPhotometries)
        {
            // With ignoreInvalidPhotometries the file is returned unchanged and no correction is
            // attempted.
            if (ignoreInvalidPhotometries)
                return luminairePhotometryFile;

            PhotometryModifier photomModifier = new PhotometryModifier();
            // The corrected file is returned only when the modifier reports a correction, and a
            // warning entry carrying the corrected file is then logged; otherwise the input goes
            // back as it was.
            if (photomModifier.TryCorrectITablesInAbsolutePhotometryFile(luminairePhotometryFile, out var correctedPhotometryFile))
            {
                WriteUldLog(ErrorClass.Warning, "Photometry correction error", null, correctedPhotometryFile);
                return correctedPhotometryFile;
            }

            return luminairePhotometryFile;
        }

        private static Dictionary<string, LeoGeometryValues> GetLeoGeometryValues(List<IDataItemDisp8> dataItems, Dictionary<string, LeoGeometryValues> leoValuesResult = null)
        {
            // The optional dictionary lets the recursive calls fill one shared result; outside
            // callers leave it null.
            if (leoValuesResult == null)
                leoValuesResult = new Dictionary<string, LeoGeometryValues>();

            for (int i = 0; i < dataItems.Count(); i++)
            {
                var dataItem = dataItems[i];

                // Names are unique keys and the first occurrence wins; an item's own LEOs go in
                // before its child items are visited, depth first. Example: a parent LEO "A" and a
                // child LEO "A" keep the parent's values.
                foreach (var keyValuePair in GetLeoGeometryValues(dataItem))
                {
                    if (!leoValuesResult.ContainsKey(keyValuePair.Key))
                        leoValuesResult.Add(keyValuePair.Key, keyValuePair.Value);
                }

                if (dataItem.NrDataItems > 0)
                {
                    List<IDataItemDisp8> childDataItems = new List<IDataItemDisp8>();

                    // Child data items are copied into a list so the same method can recurse over
                    // them.
                    for (int k = 0; k < dataItem.NrDataItems; k++)
                    {
                        childDataItems.Add((IDataItemDisp8)dataItem.DataItem[k]);
                    }

                    GetLeoGeometryValues(childDataItems, leoValuesResult);
                }
            }

            return leoValuesResult;
        }

        private static Dictionary<string, LeoGeometryValues> GetLeoGeometryValues(IDataItemDisp8 uldDataItem)
        {
            // Reads name, shape, size, position and rotation of every LEO in one data item;
            // Dictionary.Add throws ArgumentException if two LEOs of the same item share a name.
            var result = new Dictionary<string, LeoGeometryValues>();
            int leoCount = uldDataItem.NrLightEmittingObj;

            for (int i = 0; i < leoCount; i++)
            {
                ILightEmittingObjDisp8 leo = (ILightEmittingObjDisp8)uldDataItem.LightEmittingObj[i];
                // A Shape2D of 0 is read as unset and replaced by RECTANGLE; size, position and
                // rotation arrive as object arrays and are cast element by element to double,
                // which throws InvalidCastException if an element is not a boxed double.
                LeoGeometryValues leoGeometryValues = new LeoGeometryValues(leo.Name)
                {
                    Shape2DId = leo.Shape2D != 0 ? leo.Shape2D : (int)Shape2D.RECTANGLE,
                    Size = ((object[])leo.Size).Cast<double>().ToArray(),
                    Position = ((object[])leo.Position).Cast<double>().ToArray(),
                    Rotation = ((object[])leo.Rotation).Cast<double>().ToArray(),
                };
                result.Add(leoGeometryValues.LeoName, leoGeometryValues);
            }

            return result;
        }

        private static Dictionary<string, LeoGeometryValues> GetLeoGeometryValuesFromM3D(File m3DFile)
        {
            var result = new Dictionary<string, LeoGeometryValues>();
            // No model is loaded while the toolbox switch is off, and the empty result makes every
            // later lookup by name find nothing.
            if (!UseM3DToolBox)
                return result;

            IM3DDescr3 modelDescription = new M3DDescr();
            var correct = (object)m3DFile.BinaryContent;
            // LoadSafeArray takes a by-ref object, hence the local copy of the bytes typed as
            // object.
            modelDescription.LoadSafeArray(ref correct);

            var modelLeoDescriptions = new List<ILEODescr>();

            var leoDescrs = (IStaticCollection)modelDescription.LEODescrs;

            // In an M3D model the LEO descriptions sit directly under the model; each is fetched
            // as dynamic and stored as ILEODescr.
            for (int i = 0; i < leoDescrs.Count; i++)
            {
                dynamic leoDescr = leoDescrs[i];
                modelLeoDescriptions.Add(leoDescr);
            }

            // Converts the collected descriptions and merges them into result, logging duplicate
            // names.
            ReadLeoValuesFromModel(modelLeoDescriptions, result);

            return result;
        }

        private static Dictionary<string, LeoGeometryValues> GetLeoGeometryValuesFromM4D(File m4DFile, string dataItemFilter = null)
        {
            var result = new Dictionary<string, LeoGeometryValues>();
            if (!UseM3DToolBox)
                return result;

            M4DDescr modelDescription = new M4DDescr();
            var correct = (object)m4DFile.BinaryContent;
            modelDescription.LoadSafeArray(ref correct);

            List<IDataItemDescr3> modelDataItemDescriptions = new List<IDataItemDescr3>();
            List<ILEODescr> modelLeoDescriptions = new List<ILEODescr>();

            // An M4D model groups its LEO descriptions under data item descriptions, so data items
            // are selected first.
            var dataItemDescrs = (IStaticCollection)modelDescription.DataItemDescrs;

            for (int i = 0; i < dataItemDescrs.Count; i++)
            {
                dynamic dataItemDesc = dataItemDescrs[i];

                // A null filter keeps every data item; otherwise only items whose Name equals the
                // filter exactly are kept. Example: filter "Body" with items "Body" and "Arm"
                // reads only Body's LEOs, and a name that matches nothing yields an empty result.
                if (dataItemFilter == null)
                {
                    modelDataItemDescriptions.Add(dataItemDesc);
                    continue;
                }

                if (dataItemDesc.Name == dataItemFilter)
                {
                    modelDataItemDescriptions.Add(dataItemDesc);
                }
            }

            // LEOs of all kept data items go into one flat list, so equal names in different items
            // collide in ReadLeoValuesFromModel.
            for (int i = 0; i < modelDataItemDescriptions.Count; i++)
            {
                var leoDescrs = (IStaticCollection)modelDataItemDescriptions[i].LEODescrs;

                for (int k = 0; k < leoDescrs.Count; k++)
                {
                    dynamic leoDescr = leoDescrs[k];
                    modelLeoDescriptions.Add(leoDescr);
                }
            }

            ReadLeoValuesFromModel(modelLeoDescriptions, result);

            return result;
        }

        private static void ReadLeoValuesFromModel(List<ILEODescr> modelLeoDescriptions, Dictionary<string, LeoGeometryValues> leoValues)
        {
            foreach (ILEODescr modelLeoDescription in modelLeoDescriptions)
            {
                // Same conversion as for ULD LEOs: Shape2D 0 becomes RECTANGLE and the arrays are
                // cast to double.
                LeoGeometryValues leoGeometryValues = new LeoGeometryValues(modelLeoDescription.Name)
                {
                    Shape2DId = modelLeoDescription.Shape2D != 0
                        ? modelLeoDescription.Shape2D
                        : (int)Shape2D.RECTANGLE,
                    Size = ((object[])modelLeoDescription.Size).Cast<double>().ToArray(),
                    Position = ((object[])modelLeoDescription.Position).Cast<double>().ToArray(),
                    Rotation = ((object[])modelLeoDescription.Rotation).Cast<double>().ToArray(),
                };

                // The first name wins; a repeated name keeps the earlier values and writes a
                // warning naming the LEO, logged with a new InvalidOperationException so the entry
                // gets an exception section.
                if (!leoValues.ContainsKey(leoGeometryValues.LeoName))
                {
                    leoValues.Add(leoGeometryValues.LeoName, leoGeometryValues);
                    continue;
                }
                else //Duplicate LEO names in model
                {
                    var exceptionMsg = $"Model with ambiguous leo names: {leoGeometryValues.LeoName}";
                    WriteUldLog(ErrorClass.Warning, exceptionMsg, new InvalidOperationException(), modelLeoDescription);
                }
            }
        }

        private static void OverrideLeoGeometryValues(Dictionary<ILightEmittingObjDisp8, LEO> leoAssignments, Dictionary<string, LeoGeometryValues> leoGeometryValuesFromModel)
        {
            foreach (var leoAssignment in leoAssignments)
            {
                // In BasedOnExistingModelFile mode the size comes from the model values looked up
                // by LEO name, and then Shape2D is set from the structure surface, replacing the
                // shape the lookup wrote.
                if (leoAssignment.Value.LightEmittingSurface.OverrideModelGeometryEnum == StructureEnums.OverrideModelGeometryEnum.BasedOnExistingModelFile)
                {
                    SetLeoShapeAndSize(leoAssignment.Key, leoGeometryValuesFromModel);

                    leoAssignment.Key.Shape2D = leoAssignment.Value.LightEmittingSurface.Shape2D;

                }
                else if (leoAssignment.Value.LightEmittingSurface.OverrideModelGeometryEnum == StructureEnums.OverrideModelGeometryEnum.OverridesTheModel)
                {
                    // In OverridesTheModel mode shape, size, position and rotation all come from
                    // the structure surface; any other enum value leaves the ULD LEO untouched.
                    SetLeoShapeAndSizeFromStructureLeo(leoAssignment);
                    SetLeoPositionFromStructureLeo(leoAssignment);
                    SetLeoRotationFromStructureLeo(leoAssignment);

                    leoAssignment.Key.Shape2D = leoAssignment.Value.LightEmittingSurface.Shape2D;
                }
            }
        }
        private static void OverrideDataItemGeometryValues(DataItem structureDataItem, IDataItemDisp8 uldDataItem)
        {
            // Copies the data item geometry's 3D shape and its X, Y, Z size onto the ULD data
            // item, replacing the previous values.
            uldDataItem.Shape3D = structureDataItem.Geo.Shape3D;
            uldDataItem.Size = new object[] { structureDataItem.Geo.SizeX, structureDataItem.Geo.SizeY, structureDataItem.Geo.SizeZ };
        }

        private static void SetLeoPositionFromStructureLeo(KeyValuePair<ILightEmittingObjDisp8, LEO> leoAssignment)
        {
            // Position is the Displacement of the X, Y and Z modifiers, with 0 for a missing
            // modifier. Example: ModX absent, ModY displacement 0.2 and ModZ displacement 1.5 give
            // (0, 0.2, 1.5).
            leoAssignment.Key.Position = new object[]
            {
                                    leoAssignment.Value.LightEmittingSurface.ModX != null
                                    ? leoAssignment.Value.LightEmittingSurface.ModX.Displacement
                                    : 0,

                                    leoAssignment.Value.LightEmittingSurface.ModY != null
                                    ? leoAssignment.Value.LightEmittingSurface.ModY.Displacement
                                    : 0,

                                    leoAssignment.Value.LightEmittingSurface.ModZ != null
                                    ? leoAssignment.Value.LightEmittingSurface.ModZ.Displacement
                                    : 0
            };
        }
        private static void SetLeoShapeAndSizeFromStructureLeo(KeyValuePair<ILightEmittingObjDisp8, LEO> leoAssignment)
        {
            // Shape2D is always written, but the size only when it passes IsValidLeoSize;
            // otherwise the ULD LEO keeps its previous size. Example: (1.2, 0.6, 0) is written,
            // (1.2, 0, 0) is not.
            leoAssignment.Key.Shape2D = leoAssignment.Value.LightEmittingSurface.Shape2D;
            var leoSize = new object[]
            {
                                    leoAssignment.Value.LightEmittingSurface.SizeX,
                                    leoAssignment.Value.LightEmittingSurface.SizeY,
                                    leoAssignment.Value.LightEmittingSurface.SizeZ
            };

            if (IsValidLeoSize(((object[])leoSize).Cast<double>().ToArray()))
            {
                leoAssignment.Key.Size = leoSize;
            }
        }

        private static void SetLeoRotationFromStructureLeo(KeyValuePair<ILightEmittingObjDisp8, LEO> leoAssignment)
        {
            // Rotation uses each modifier's BasicAngle in X, Y, Z order, with 0 when that modifier
            // is missing.
            leoAssignment.Key.Rotation = new object[]
            {
                                    leoAssignment.Value.LightEmittingSurface.ModX != null
                                    ? leoAssignment.Value.LightEmittingSurface.ModX.BasicAngle
                                    : 0,

                                     leoAssignment.Value.LightEmittingSurface.ModY != null
                                    ? leoAssignment.Value.LightEmittingSurface.ModY.BasicAngle
                                    : 0,

                                     leoAssignment.Value.LightEmittingSurface.ModZ != null
                                    ? leoAssignment.Value.LightEmittingSurface.ModZ.BasicAngle
                                    : 0
            };
        }

        private static void SetLeoShapeAndSize(ILightEmittingObjDisp8 leo, Dictionary<string, LeoGeometryValues> leoGeometryValues)
        {
            // A LEO whose name is absent from the model values is left unchanged, shape included.
            if (!leoGeometryValues.ContainsKey(leo.Name))
                return;

            var leoDimensions = leoGeometryValues[leo.Name];
            // The shape is written even when the size is rejected below.
            leo.Shape2D = leoDimensions.Shape2DId;

            if (IsValidLeoSize(leoDimensions.Size))
            {
                // The doubles are boxed back into an object array, the form the ULD LEO's Size
                // property is given elsewhere in this class.
                leo.Size = leoDimensions.Size.Cast<object>().ToArray();
            }
        }

        private static void CorrectLeoSizesAndRotationM4D(Dictionary<ILightEmittingObjDisp8, LEO> leoAssignments, File m4DFile)
        {
            // Collects the LEO descriptions of all data items in the model into one list before
            // any matching.
            M4DDescr modelDescription = new M4DDescr();
            var safeArray = (object)m4DFile.BinaryContent;
            modelDescription.LoadSafeArray(ref safeArray);

            var someleos = ((IStaticCollection)modelDescription.DataItemDescrs).OfType<IDataItemDescr3>();
            List<ILEODescr> leos = new List<ILEODescr>();

            foreach (var someleo in someleos)
            {
                var someleoitems = ((IStaticCollection)someleo.LEODescrs).OfType<ILEODescr>();
                leos.AddRange(someleoitems);
            }

            // With several assignments, LEOs are matched to model descriptions by exact name, and
            // only in BasedOnExistingModelFile mode; a LEO without a matching name keeps its
            // values.
            if (leoAssignments.Count > 1)
            {
                //When there are more than one leo associated with a dataItem, 
                //match up assignments by their names instead
                foreach (var leoAssignment in leoAssignments)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine(leoAssignment.Key.Name);

                    foreach (var model in leos)
                    {
                        sb.AppendLine(model.Name);
                    }

                    bool nameInLeos = leoAssignment.Value.LightEmittingSurface.OverrideModelGeometryEnum == StructureEnums.OverrideModelGeometryEnum.BasedOnExistingModelFile
                    ? leos.Any(l => l.Name.Equals(leoAssignment.Key.Name))
                    : false;

                    if (nameInLeos)
                    {
                        // When a name occurs in more than one data item, First takes the earliest
                        // description.
                        var leoDescr = leos.First(l => l.Name.Equals(leoAssignment.Key.Name));

                        // Size preference: the model description's size if valid, else the size
                        // stored in the LEO's photometry file if valid, else the existing size
                        // stays; the model's rotation is applied in every case.
                        if (HasLeoValidSize(leoDescr))
                        {
                            leoAssignment.Key.Size = leoDescr.Size;
                        }
                        else
                        {
                            var sizeFromLdc = GetLeoSizeFromLdc(leoAssignment.Value);

                            if (IsValidLeoSize(sizeFromLdc))
                            {
                                leoAssignment.Key.Size = sizeFromLdc.Cast<object>().ToArray();
                            }
                        }

                        leoAssignment.Key.Rotation = leoDescr.Rotation;
                    }
                }
            }
            else
            {
                // With a single assignment names are ignored and the first model description is
                // used, whatever it is called. First throws InvalidOperationException on an empty
                // sequence, so this path needs at least one assignment and, in this mode, at least
                // one model description.
                var leoAssignment = leoAssignments.First();

                if (leoAssignment.Value.LightEmittingSurface.OverrideModelGeometryEnum == StructureEnums.OverrideModelGeometryEnum.BasedOnExistingModelFile)
                {
                    var leoDescr = leos.First();

                    if (HasLeoValidSize(leoDescr))
                    {
                        leoAssignment.Key.Size = leoDescr.Size;
                    }
                    else
                    {
                        var sizeFromLdc = GetLeoSizeFromLdc(leoAssignment.Value);

                        if (IsValidLeoSize(sizeFromLdc))
                        {
                            leoAssignment.Key.Size = sizeFromLdc.Cast<object>().ToArray();
                        }
                    }

                    leoAssignment.Key.Rotation = leoDescr.Rotation;
                }
            }
        }

        private static void CorrectLeoSizesAndRotationM3D(Dictionary<ILightEmittingObjDisp8, LEO> leoAssignments, File m3DFile)
        {
            // Walks the model descriptions rather than the assignments and matches each to the
            // first assignment with the same name; descriptions without a matching LEO are
            // skipped.
            IM3DDescr3 modelDescription = new M3DDescr();
            var safeArray = (object)m3DFile.BinaryContent;
            modelDescription.LoadSafeArray(ref safeArray);

            var leoDescriptions = ((IStaticCollection)modelDescription.LEODescrs).OfType<ILEODescr>().ToList();

            foreach (var leoDescr in leoDescriptions)
            {
                bool nameInLeos = leoAssignments.Any(l => l.Key.Name.Equals(leoDescr.Name));

                if (nameInLeos)
                {
                    var leoAssignment = leoAssignments.First(l => l.Key.Name.Equals(leoDescr.Name));

                    // Only LEOs in BasedOnExistingModelFile mode take the model's rotation and a
                    // size by the same fallback order as the M4D path: model size, then photometry
                    // size, then none.
                    if (leoAssignment.Value.LightEmittingSurface.OverrideModelGeometryEnum == StructureEnums.OverrideModelGeometryEnum.BasedOnExistingModelFile)
                    {
                        if (HasLeoValidSize(leoDescr))
                        {
                            leoAssignment.Key.Size = leoDescr.Size;
                        }
                        else
                        {
                            var sizeFromLdc = GetLeoSizeFromLdc(leoAssignment.Value);

                            if (IsValidLeoSize(sizeFromLdc))
                            {
                                leoAssignment.Key.Size = sizeFromLdc.Cast<object>().ToArray();
                            }
                        }

                        leoAssignment.Key.Rotation = leoDescr.Rotation;
                    }
                }
            }
        }

        private static double[] GetLeoSizeFromLdc(LEO leo)
        {
            // Loads the LEO's photometry bytes into a light emitting object and returns its Size
            // as doubles; no validity check happens here, so callers pass the result through
            // IsValidLeoSize.
            var ldc = new LightEmittingObjClass();
            ldc.LoadFromSafearray(leo.LightEmittingSurface.LDC.BinaryContent);

            return ((object[])ldc.Size).Cast<double>().ToArray();
        }

        private static bool HasLeoValidSize(ILEODescr leoDescr)
        {
            try
            {
                // Any failure while reading or converting the size, such as a non-array value or a
                // non-double element, is logged as a warning and reported as invalid, so callers
                // fall back to the photometry size.
                var leoSize = ((object[])leoDescr.Size).Cast<double>().ToArray();
                return IsValidLeoSize(leoSize);
            }
            catch (Exception ex)
            {
                WriteUldLog(ErrorClass.Warning, "Invalid leo size.", ex, leoDescr);
                return false;
            }
        }

        private static bool IsValidLeoSize(double[] size)
        {
            // A size is valid when it is not null and at most one component is exactly 0.
            // Examples: (1, 0.5, 0) is valid as a flat surface, (1, 0, 0) is not, and an empty
            // array passes because it holds no zero.
            return size != null && size.Where(val => val.Equals(0.0)).Count() <= 1;
        }

        private static void AddFilter(ref IProductDisp6 product, ref ILightEmittingObjDisp8 leo, Filter filterObj)
        {
            // Convert from float to double. Pad up to 81 data pairs
            CSpectrum inSpec = new CSpectrum(filterObj.SpectrumRef.Content, filterObj.SpectrumRef.Label);
            // Spectra that already have 81 or more data pairs are used as they are.
            if (inSpec.DataPairCount < 81)
                inSpec = inSpec.Interpolate();

            // Created on first use, so the first filter added to a product sets up the controller
            // that later calls share.
            if (product.FilterController == null)
                product.FilterController = new FilterController();

            // We, surprisingly, directly manipulate the content of the filter controller without using the available methods
            //  FilterControllerDisp.AddFilterObj(), FilterControllerDisp.AddFilterRelationObj(), SpectrumDisp.AddFilter(), 
            //  or FilterControllerDisp.LinkFilterRelationObjWithFilterObj()
            //
            // Using these methods leads to "Not found" errors e.g. in the tree view when clicking on the equipment 
            //  the spectrum belongs to. Instead, it's sufficient to (a) add the FilterObj's ID to the LEO's Filter-
            //  RelationObj, and (b) add the filter spectrum to the data.

            _SPECTRUM spec = new _SPECTRUM();
            // Only the intensities of the converted spectrum are stored, and the spectrum is typed
            // as a filter spectrum.
            spec.Values = inSpec.ConvertToULDValues().m_arrdIntensities;
            spec.Type = tagSpectrumType.SPECTRUM_TYPE_FILTER;

            // Create a new FilterObj and set its Spectrum container
            FilterObj fObj = new FilterObj();
            // The structure filter's ID becomes the FilterObj ID, which is also the key for the
            // duplicate check and for the LEO link below.
            fObj.ID = filterObj.ID;

            //Spectrum Label
            if (filterObj.SpectrumRef != null)
                fObj.SpectrumName = filterObj.SpectrumRef.Label;

            // Set element names and numbers from Structure LD.
            //  Using the property getters/setters disturbs the following operations, i.e. spectrum cannot be found
            //  afterwards. Use the get_/set_ methods instead.
            try
            {
                // Language 0 takes the main content; each translation key is then written as its
                // own language index, cast to short, skipping empty texts. On an error the warning
                // is logged and the filter is still added, only without that name.
                if (filterObj.Name != null && !string.IsNullOrEmpty(filterObj.Name.Content))
                {
                    fObj.set_ArticleName(0, filterObj.Name.Content);
                    if (filterObj.Name.Translations != null)
                        foreach (int lang in filterObj.Name.Translations.Keys)
                            if (!string.IsNullOrEmpty(filterObj.GetName(lang)))
                                fObj.set_ArticleName((short)lang, filterObj.GetName(lang));
                }
            }
            catch (Exception ex)
            {
                WriteUldLog(ErrorClass.Warning, "Unable to set filter name", ex, filterObj);
            }

            try
            {
                // Numbers follow the same pattern as names, with their own error handling.
                if (filterObj.Number != null && !string.IsNullOrEmpty(filterObj.Number.Content))
                {
                    fObj.set_ArticleNo(0, filterObj.Number.Content);
                    if (filterObj.Number.Translations != null)
                        foreach (int lang in filterObj.Number.Translations.Keys)
                            if (!string.IsNullOrEmpty(filterObj.GetNumber(lang)))
                                fObj.set_ArticleNo((short)lang, filterObj.GetNumber(lang));
                }
            }
            catch (Exception ex)
            {
                WriteUldLog(ErrorClass.Warning, "Unable to set filter number", ex, filterObj);
            }

            // Put the Spectrum container into the FilterObj object
            fObj.put_Spectrum(spec);

            // Add the FilterObj object to the FilterController container unless it already exists. Filter consts 
            //  are shared between LEO.
            IFilterControllerDisp filterControllerDispProduct = (IFilterControllerDisp)product.FilterController;
            // Linear scan of the existing filter objects by ID; a filter already added for another
            // LEO is not added again, yet it is still linked to this LEO below.
            bool fObjExists = false;
            for (int i = 0; i < filterControllerDispProduct.NrFilterObj; i++)
                if (((FilterObj)filterControllerDispProduct.get_FilterObj(i)).ID == fObj.ID)
                    fObjExists = true;
            if (!fObjExists)
                filterControllerDispProduct.AddFilterObj(fObj);

            // Create a new FilterRelationObj
            IFilterRelationObjDisp FilterRelationObj = new FilterRelationObjClass();

            // Search LEO in FilterController and find its FilterRelationObj. Create a new FilterRelationObj if none is found.
            bool foundLeoInFilterController = false;
            IFilterRelationObjDisp FilterRelationObjProduct = null;
            // Each LEO is looked up by its ID; on a hit the loop breaks, so
            // FilterRelationObjProduct holds that LEO's relation and only the filter ID is
            // appended to it.
            for (int i = 0; i < filterControllerDispProduct.NrFilterRelationObj; i++)
            {
                FilterRelationObjProduct = (IFilterRelationObjDisp)filterControllerDispProduct.get_FilterRelationObj(i);
                if (FilterRelationObjProduct.LeoID == leo.ID)
                {
                    foundLeoInFilterController = true;
                    break;
                }
            }
            if (foundLeoInFilterController)
            {
                FilterRelationObjProduct.AddFilterObjID(fObj.ID);
            }
            else
            {
                // New relation IDs are the current relation count plus one. Example: with two
                // relations present, the new one gets ID 3.
                FilterRelationObj.ID = filterControllerDispProduct.NrFilterRelationObj + 1;
                FilterRelationObj.LeoID = leo.ID;

                // Add the FilterObj ID to the FilterRelationObj
                FilterRelationObj.AddFilterObjID(fObj.ID);

                // Add the FilterRelationObj to the FilterController
                filterControllerDispProduct.AddFilterRelationObj(FilterRelationObj);
            }
        }

        public static bool HasArticleInvalidPhotometries(Article article)
        {
            // Returns true at the first LEO, in any data item, whose photometry is invalid; a null
            // article, no data items or any exception during the walk give false.
            try
            {
                if (article == null)
                    return false;

                var dataItems = GetDataItems(article);

                if (dataItems != null && dataItems.Count > 0)
                {
                    foreach (var dataItem in dataItems)
                    {
                        if (dataItem.LEOList != null && dataItem.LEOList.Count > 0)
                        {
                            foreach (var leo in dataItem.LEOList)
                            {
                                if (HasLeoInvalidPhotometry(leo))
                                    return true;
                            }
                        }
                    }
                }
            }
            catch { }

            return false;
        }

        [Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called", DiagnosticId = "SYSLIB0011", UrlFormat = "https://aka.ms/dotnet-warnings/SYSLIB0011")]
        public static void CreateULDAndSendToProjectWithSelectedEquipment(Article luminaire, Equipment selectedEquipment, bool allowInvalidPhotometries = false)
        {
            // The selected equipment gets SortNo 0 and every other one gets 1; these values stay
            // set after the call, only the ID is restored.
            bool foundEquipment = false;
            foreach (Equipment equip in luminaire.GetEquipments())
            {
                if (equip.ID == selectedEquipment.ID)
                {
                    equip.SortNo = 0;
                    foundEquipment = true;
                }
                else
                {
                    equip.SortNo = 1;
                }
            }
            // If the equipment does not belong to the article, a warning is logged and nothing is
            // built, but the SortNo changes made above remain.
            if (!foundEquipment)
            {
                WriteUldLog(ErrorClass.Warning, "Unable to create set default equipment.", new Exception("Selected equipment is not part of article."), luminaire);
                return;
            }

            // The article ID is XORed with the selected equipment's ID, so each equipment choice
            // produces a different product ID. The original ID is put back after sending.
            var originalId = luminaire.ID;
            // Example: article ID 1000 with equipment ID 7 gives 1007, and XORing 1007 with 7
            // again gives 1000. The finally block restores the ID even when building or sending
            // throws.
            luminaire.ID = luminaire.ID ^ selectedEquipment.ID;
            try
            {
                CreateULDAndSendToProject(luminaire, allowInvalidPhotometries);
            }
            finally
            {
                luminaire.ID = originalId;
            }
        }

        public static bool HasLeoInvalidPhotometry(LEO leo)
        {
            // Parses the LEO's photometry file and sums its integrated fluxes; a LEO without
            // surface or photometry file counts as valid.
            try
            {
                if (leo != null && leo.LightEmittingSurface != null && leo.LightEmittingSurface.LDC != null)
                {
                    using (var ms = new MemoryStream(leo.LightEmittingSurface.LDC.BinaryContent))
                    {
                        var photomInfos = Dial.PhotometrySuite.Import.Module.CreatePhotometryParser(Dial.PhotometrySuite.Core.Public.LorReturnMode.RETURNS_ALMOST_NEVER_ZERO).Parse(ms, false).Calculations.IntegratedFluxes;

                        double sumIF = photomInfos.Sum;

                        // double.Equals, unlike ==, treats NaN as equal to NaN, so both a zero sum
                        // and a NaN sum mark the photometry invalid.
                        return sumIF.Equals(0.0) || sumIF.Equals(double.NaN);
                    }
                }
            }
            catch (Exception ex)
            {
                // A photometry that cannot be read or parsed counts as invalid.
                return true;
            }

            return false;
        }

        public static bool IsInvalidPhotometryFile(File photometryFile)
        {
            // A file counts as invalid when any of its infos has InformationTypeID 46; a null
            // file, an empty info list or an exception give false.
            try
            {
                if (photometryFile != null
                    && photometryFile.Infos != null
                    && photometryFile.Infos.Count >= 1)
                {
                    foreach (var info in photometryFile.Infos)
                    {
                        if ((int)info.InformationTypeID == 46)
                        {
                            return true;
                        }
                    }
                }
            }
            catch { }

            return false;
        }

        [Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called", DiagnosticId = "SYSLIB0011", UrlFormat = "https://aka.ms/dotnet-warnings/SYSLIB0011")]
        public static void CreateULDAndSendToProject(Article luminaire, bool allowInvalidPhotometries = false)
        {
            // The check runs before anything is built, and a rejected article is logged as a
            // warning.
            if (!allowInvalidPhotometries && HasArticleInvalidPhotometries(luminaire))
            {
                WriteUldLog(ErrorClass.Warning, "Unable to create and/or send ULD.", new Exception("Article has invalid photometry."), luminaire);
                return;
            }

            try
            {
                Dial.Dialux.LuminaireDataTools.ULDCreatorClass ULDCreator = new Dial.Dialux.LuminaireDataTools.ULDCreatorClass();
                // CreateComplexULD builds the product from the article, and SendToProject then
                // sends it.
                ULDCreator.Product = CreateComplexULD(luminaire, allowInvalidPhotometries);
                ULDCreator.SendToProject();
            }
            catch (Exception ex)
            {
                // Exceptions already written by WriteUldLog carry LOGSTATUS = LOGGED in Data and
                // are dropped here to avoid a second entry; all others are logged as errors, and
                // none are rethrown.
                if (ex.Data != null
                    && ex.Data.Contains("LOGSTATUS")
                    && (string)ex.Data["LOGSTATUS"] == "LOGGED")
                {
                    return;
                }

                WriteUldLog(ErrorClass.Error, "Unable to create and/or send ULD.", ex, luminaire);
            }
        }

        [Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called", DiagnosticId = "SYSLIB0011", UrlFormat = "https://aka.ms/dotnet-warnings/SYSLIB0011")]
        public static void CreateULDAndSendToProject(object luminaire, bool allowInvalidPhotometries = false)
        {
            try
            {
                // Anything other than a non-null Article is ignored silently; a rejection for
                // invalid photometry is logged here at Error level, unlike the Warning of the
                // Article overload.
                if (luminaire != null && luminaire is Article)
                {
                    if (!allowInvalidPhotometries && HasArticleInvalidPhotometries((Article)luminaire))
                    {
                        WriteUldLog(ErrorClass.Error, "Unable to create and/or send ULD.", new Exception("Article has invalid photometry."), luminaire);
                        return;
                    }

                    CreateULDAndSendToProject((Article)luminaire, allowInvalidPhotometries);
                }
            }
            catch (Exception ex)
            {
                if (ex.Data != null
                    && ex.Data.Contains("LOGSTATUS")
                    && (string)ex.Data["LOGSTATUS"] == "LOGGED")
                {
                    return;
                }

                WriteUldLog(ErrorClass.Error, "Unable to create and/or send ULD.", ex, luminaire);
            }
        }

        [Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called", DiagnosticId = "SYSLIB0011", UrlFormat = "https://aka.ms/dotnet-warnings/SYSLIB0011")]
        public static byte[] CreateULDAndReturnSafearray(Article luminaire, bool allowInvalidPhotometries = false)
        {
            try
            {
                // Same flow as sending, but the product is serialised with SaveSafeArray and
                // returned as bytes; every failure, logged before or not, returns null.
                if (!allowInvalidPhotometries && HasArticleInvalidPhotometries(luminaire))
                {
                    WriteUldLog(ErrorClass.Warning, "Unable to create and/or send ULD.", new Exception("Article has invalid photometry."), luminaire);
                    return null;
                }

                Dial.Dialux.LuminaireDataTools.ULDCreatorClass ULDCreator = new Dial.Dialux.LuminaireDataTools.ULDCreatorClass();
                ULDCreator.Product = CreateComplexULD(luminaire, allowInvalidPhotometries);
                return (byte[])((IProductDisp6)ULDCreator.Product).SaveSafeArray();
            }
            catch (Exception ex)
            {
                if (ex.Data != null
                    && ex.Data.Contains("LOGSTATUS")
                    && (string)ex.Data["LOGSTATUS"] == "LOGGED")
                {
                    return null;
                }

                WriteUldLog(ErrorClass.Error, "Unable to create and/or send ULD.", ex, luminaire);

                return null;
            }
        }

        [Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called", DiagnosticId = "SYSLIB0011", UrlFormat = "https://aka.ms/dotnet-warnings/SYSLIB0011")]
        public static void CreateTestULDAndSendToProject(Article luminaire, bool allowInvalidPhotometries = false)
        {
            if (!allowInvalidPhotometries && HasArticleInvalidPhotometries(luminaire))
            {
                WriteUldLog(ErrorClass.Warning, "Unable to create and/or send ULD.", new Exception("Article has invalid photometry."), luminaire);
                return;
            }

            // Test IDs are negative and count down within a day: the first test of a new day uses
            // -1, later ones -2, -3 and so on. Example: stored TestID -3 from a test earlier today
            // gives -4. With no stored settings the defaults (-1, now) count as today, so the very
            // first test gives -2.
            int testID = ToolSettingsAccess.GetOptionSave<int>("TestID", -1);
            DateTime lastLuminaireTest = ToolSettingsAccess.GetOptionSave<DateTime>("LastLuminaireTest", DateTime.Now);
            if (lastLuminaireTest.Date < DateTime.Now.Date)
                testID = -1;
            else
                testID--;

            try
            {
                // Today's date and the new ID are saved before building; a failure to save is
                // logged, and the test continues.
                ToolSettingsAccess.SetOption("LastLuminaireTest", DateTime.Now);
                ToolSettingsAccess.SetOption("TestID", testID);
                ToolSettingsAccess.SaveSettings();
            }
            catch (Exception ex)
            {
                WriteUldLog(ErrorClass.Error, "Unable to create and/or send a Test-ULD.", ex, luminaire);
            }

            Dial.Dialux.LuminaireDataTools.ULDCreatorClass ULDCreator = new Dial.Dialux.LuminaireDataTools.ULDCreatorClass();

            try
            {
                // The test ID replaces the product's ArticleID; building errors are logged and end
                // the method, but SendToProject below has no catch, so its exceptions reach the
                // caller.
                ULDCreator.Product = CreateComplexULD(luminaire, allowInvalidPhotometries);
                ((IProduct5)ULDCreator.Product).ArticleID = testID;
            }
            catch (Exception ex)
            {
                WriteUldLog(ErrorClass.Error, "Unable to create and/or send ULD.", ex, luminaire);
                return;
            }

            ULDCreator.SendToProject();
            // The ID is also written to the console.
            Console.WriteLine(testID);
        }

        [Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called", DiagnosticId = "SYSLIB0011", UrlFormat = "https://aka.ms/dotnet-warnings/SYSLIB0011")]
        public static void CreateULDAndSaveToFile(Article luminaire, string fileName, bool allowInvalidPhotometries = false)
        {
            if (!allowInvalidPhotometries && HasArticleInvalidPhotometries(luminaire))
            {
                WriteUldLog(ErrorClass.Warning, "Unable to create and/or send ULD.", new Exception("Article has invalid photometry."), luminaire);
                return;
            }

            // No try block here, so exceptions from building or saving propagate to the caller.
            Dial.Dialux.LuminaireDataTools.ULDCreatorClass ULDCreator = new Dial.Dialux.LuminaireDataTools.ULDCreatorClass();
            ULDCreator.Product = CreateComplexULD(luminaire, allowInvalidPhotometries);
            ULDCreator.SaveULD(fileName);
        }

        private static File GetModuleLDC(Module module)
        {
            // Finds one photometry file for a module: a photometric geometry directly in the
            // module with an LDC wins at once, otherwise the channels are searched.
            File ldc = null;

            if (module == null) return null;

            int amountIdenticalPhotProvided = 0;

            foreach (var geo in module.Geometries)
            {
                PhotometricGeometry phGeo = geo as PhotometricGeometry;
                if (phGeo != null && phGeo.LDC != null)
                {
                    return phGeo.LDC;
                }
            }

            // In each channel an equipment's photometry counts once and ends that channel's
            // search, while lamp photometries each add to the count without ending it, so a
            // channel with two lamp files adds 2.
            foreach (var ch in module.Channels)
            {
                foreach (var geo in ch.Geometries)
                {
                    Equipment equip = geo as Equipment;
                    LampGeometry lamp = geo as LampGeometry;

                    if (equip != null && equip.PhotometryFile != null)
                    {
                        ldc = equip.PhotometryFile;
                        amountIdenticalPhotProvided++;
                        break;
                    }
                    else if (lamp != null && lamp.PhotometryFile != null)
                    {
                        ldc = lamp.PhotometryFile;
                        amountIdenticalPhotProvided++;
                    }
                }
            }

            // The count must equal the number of channels, and the file returned is the last one
            // found; the files themselves are not compared. Example: three channels, each with one
            // equipment photometry, give 3 and return the third channel's file; two out of three
            // give null.
            if (amountIdenticalPhotProvided == module.Channels.Count)
            {
                return ldc;
            }

            return null;
        }

        /// <summary>
        /// Both switches start true through the static constructor; as static fields, a change
        /// affects every later build.
        /// </summary>
        public static bool WriteUserDefinedProperties;
        public static bool WriteAccessoryProperties;

        private static void WriteUldLog(ErrorClass errorClass, string caption, Exception ex, object luminaireStructureObject)
        {
            try
            {
                // Entries below MinErrorClassToLog are dropped, which relies on the numeric order
                // of ErrorClass; the default threshold is Warning.
                if (errorClass < MinErrorClassToLog)
                    return;

                // The log lives in a fixed subfolder of the user's Documents folder, created if
                // missing, and the file name starts with the host application's product name.
                string logPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "DIALux");
                if (!Directory.Exists(logPath))
                    Directory.CreateDirectory(logPath);
                string logFile = Path.Combine(logPath, System.Windows.Forms.Application.ProductName + "UldEngine.log");

                StringBuilder logText = new StringBuilder();
                logText.AppendLine("----------------------------------------------------------------------");
                // The timestamp is converted to UTC before formatting, so entries from different
                // time zones compare directly.
                logText.AppendLine("Timestamp: " + DateTime.Now.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss UTC"));
                logText.AppendLine("ApplicationVersion: " + System.Windows.Forms.Application.ProductVersion);
                logText.AppendLine("Errorclass: " + errorClass.ToString());
                logText.AppendLine("Caption: " + caption);
                if (luminaireStructureObject != null)
                {
                    // Only Article and LampGeometry objects add an identifying line; other
                    // objects, such as filters or model descriptions, leave nothing beyond the
                    // caption.
                    if (luminaireStructureObject is Article)
                    {
                        logText.AppendLine("Article: " + (((Article)luminaireStructureObject).InternalIdentifier != null
                            ? ((Article)luminaireStructureObject).InternalIdentifier
                            : "<information not available>"));
                    }
                    if (luminaireStructureObject is LampGeometry)
                    {
                        logText.AppendLine("Lamp: " + (((LampGeometry)luminaireStructureObject).GetName(0) != null
                            ? ((LampGeometry)luminaireStructureObject).GetName(0)
                            : "<information not available>"));
                    }
                }

                if (ex != null)
                {
                    logText.AppendLine("Errormessage: " + ex.Message);
                    logText.AppendLine("Source: " + ex.Source);
                    logText.AppendLine("StackTrace: " + ex.StackTrace);
                    logText.AppendLine("MethodeName: " + (ex.TargetSite != null ? ex.TargetSite.Name : "<information not available>"));
                    logText.AppendLine("AssemblyName: " + (ex.TargetSite != null ? ex.TargetSite.Module.Assembly.FullName : "<information not available>"));
                    try
                    {
                        // The file version comes from the attribute on the assembly of the
                        // throwing method; if that attribute is missing, indexing [0] throws and
                        // the catch writes the not-available text.
                        logText.AppendLine("AssemblyFileVersion: " + (ex.TargetSite != null ? ((System.Reflection.AssemblyFileVersionAttribute)ex.TargetSite.Module.Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyFileVersionAttribute), false)[0]).Version : "<information not available>"));
                    }
                    catch
                    {
                        logText.AppendLine("AssemblyFileVersion: " + "<information not available>");
                    }

                    logText.AppendLine("AssemblyFromGAC: <information not available>");
                }
                logText.AppendLine("----------------------------------------------------------------------");
                logText.AppendLine();

                // AppendAllText creates the file on first use and appends to it afterwards.
                System.IO.File.AppendAllText(logFile, logText.ToString());

                if (ex != null)
                {
                    // Marks the exception so the catch blocks of the Create methods skip it.
                    // Logging the same exception a second time makes Data.Add throw on the
                    // existing key, and the outer catch absorbs that after the text has already
                    // been written.
                    ex.Data.Add("LOGSTATUS", "LOGGED");
                }
            }
            catch { }
        }

        /// <summary>
        /// Threshold read by WriteUldLog; as a static property it applies to every caller.
        /// </summary>
        public static ErrorClass MinErrorClassToLog
        {
            get { return _minErrorClass; }
            set { _minErrorClass = value; }
        }
        private static bool _noSprectrum = false;
        private static ErrorClass _minErrorClass = ErrorClass.Warning;
        public static bool IgnoreRotationOrder = false;

        /// <summary>
        /// Returns the version constant declared at the top of the class.
        /// </summary>
        public static string MinRequiredDLXVersion
        {
            get { return MinRequiredDlx; }
        }
    }
}
