/*
 * Builds an article's user properties from several sources read through the data access object:
 * lumsearch attributes become numeric and yes/no entries, manufacturer names and the article's
 * additional texts are added with their translations, and accessory data can be added later.
 * GetUserProperties runs these steps in a fixed order on one shared list, and SetUserProperties
 * stores that list on the article. The accessory step only registers an action under the article
 * id. When that action runs, it collects combinations, accessories and modifications into a
 * ULDAccessoryContainer. It stores file and spectrum content there, deduplicated by id or hash,
 * compressed and Base64 encoded, and then appends an Accessories entry to the same list.
 */
using Structure.LumSearchDataAccess.DataStructure;
using Structure.ULDAccessories;
using Structure.ULDAccessories.Shared;
using Structure.ULDAccessories.ULDModifications;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Structure
{
    public class UserPropertyProvider
    {
        /// <summary>
        /// Data access object shared by every step here: attribute, manufacturer, accessory and
        /// modification lookups, plus the connection that the accessory action reopens when it is
        /// closed.
        /// </summary>
        private readonly DBA _dba;

        internal UserPropertyProvider(DBA dba)
        {
            _dba = dba;
        }

        /// <summary>
        /// The SYSLIB0011 marker is carried up from AddLoadAccessoriesCallback. In C#, calling an
        /// obsolete member from inside another obsolete member raises no warning, so only outside
        /// callers are warned.
        /// </summary>
        [Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called", DiagnosticId = "SYSLIB0011", UrlFormat = "https://aka.ms/dotnet-warnings/SYSLIB0011")]
        public List<UserProperty> GetUserProperties(Article article)
        {
            // Defaults to loading the attributes with the transaction flag set to true.
            return GetUserProperties(article, true);
        }

        [Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called", DiagnosticId = "SYSLIB0011", UrlFormat = "https://aka.ms/dotnet-warnings/SYSLIB0011")]
        public List<UserProperty> GetUserProperties(Article article, bool useTransaction)
        {
            // Attributes are read once, keyed by replication id, and then shared by the numeric
            // and the tagged steps below.
            var lsAttributes = LoadLumSearchAttributesForArticle(article.ID, useTransaction);

            var userProperties = new List<UserProperty>();

            // add data out of lumsearch attributes
            AddNumericLumSearchAttributes(userProperties, lsAttributes);

            // add user defines attributes out of the lumsearch system
            AddTaggedLumSearchAttributes(userProperties, lsAttributes);

            // load and add DxbManufacturerName
            AddDxbManufacturerNameUserPorperty(userProperties);

            // add additional texts
            AddAdditionalTexts(userProperties, article);

            // load and add accesories
            if (ULDEngine.WriteAccessoryProperties)
            {
                // Only a deferred action is registered here, so the returned list has no
                // Accessories entry yet. That entry is appended to this same list object only when
                // someone runs the registered action; this class never runs it.
                AddLoadAccessoriesCallback(userProperties, article);
            }

            return userProperties;
        }

        [Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called", DiagnosticId = "SYSLIB0011", UrlFormat = "https://aka.ms/dotnet-warnings/SYSLIB0011")]
        public void SetUserProperties(Article article)
        {
            SetUserProperties(article, true);
        }

        [Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called", DiagnosticId = "SYSLIB0011", UrlFormat = "https://aka.ms/dotnet-warnings/SYSLIB0011")]
        public void SetUserProperties(Article article, bool includeTransaction)
        {
            // Replaces the article's UserProperties with a new list rather than merging into the
            // old one.
            var userProperties = GetUserProperties(article, includeTransaction);
            article.UserProperties = userProperties;
        }

        /// <summary>
        /// Keeps the first attribute seen for each replication id and resets its state to
        /// Unchanged. Later rows with the same id never replace it. If a later row carries
        /// different Data, the kept entry is marked MultipleValues. Example: rows with data 5, 5, 7
        /// keep Data 5, the second row changes nothing and the third sets MultipleValues. Once that
        /// state is set, later equal rows do not undo it.
        /// </summary>
        private ConcurrentDictionary<string, ArticleAttribute> LoadLumSearchAttributesForArticle(int articleId, bool useTransaction)
        {
            var lumSearchArticleAttributes = new ConcurrentDictionary<string, ArticleAttribute>();

            foreach (var attribute in _dba.LumsearchDataAccess.GetAttributesByArticleId(articleId, useTransaction))
            {
                if (!lumSearchArticleAttributes.ContainsKey(attribute.ReplicationId))
                {
                    if (attribute.DataState != DataState.Unchanged)
                    {
                        attribute.DataState = DataState.Unchanged;
                    }
                    lumSearchArticleAttributes.TryAdd(attribute.ReplicationId, attribute);
                    continue;
                }

                // object.Equals compares the boxed values by value, so two rows holding 5 count as
                // equal even though they are separate objects.
                if (!object.Equals(lumSearchArticleAttributes[attribute.ReplicationId].Data, attribute.Data))
                {
                    lumSearchArticleAttributes[attribute.ReplicationId].DataState = DataState.MultipleValues;
                }
            }

            return lumSearchArticleAttributes;
        }

        /// <summary>
        /// Each key is a fixed replication id. An entry is added only when the article has an
        /// attribute with that id, and it appears under the English name given next to it.
        /// </summary>
        private void AddNumericLumSearchAttributes(List<UserProperty> userProperties, ConcurrentDictionary<string, ArticleAttribute> lsAttributes)
        {
            AddNumericLumSearchAttribute(userProperties, "4ff360bf30b2442ea7046b50ac672eb3", "Length", lsAttributes);
            AddNumericLumSearchAttribute(userProperties, "f541a542d25944b695e494d970e1c7d9", "Width", lsAttributes);
            AddNumericLumSearchAttribute(userProperties, "3e76e2c678d54090ad506d147a37df5e", "Height", lsAttributes);
            AddNumericLumSearchAttribute(userProperties, "9e40b171b6f840afa4bb35c3de401aa3", "Diameter", lsAttributes);
            AddNumericLumSearchAttribute(userProperties, "9225018f1d1c4fe5a352ab044ac238b4", "InstallationLength", lsAttributes);
            AddNumericLumSearchAttribute(userProperties, "dd7908ca5f714df3b04c6162d0763493", "InstallationWidth", lsAttributes);
            AddNumericLumSearchAttribute(userProperties, "bfcd2378611740b2a7de12a959a7ca12", "InstallationDepth", lsAttributes);
            AddNumericLumSearchAttribute(userProperties, "be09dd5320f844dfb5101c5bf80cba43", "InstallationDiameter", lsAttributes);
            AddNumericLumSearchAttribute(userProperties, "76bca149646049c7915e700e4ac843d6", "Weight", lsAttributes);
        }

        /// <summary>
        /// Same lookup scheme as the numeric attributes, but each value is written as a yes/no
        /// flag.
        /// </summary>
        private void AddTaggedLumSearchAttributes(List<UserProperty> userProperties, ConcurrentDictionary<string, ArticleAttribute> lsAttributes)
        {
            AddTaggedLumSearchAttribute(userProperties, "3f40cfa7af9f4936b27a40564274b147", "CCG", lsAttributes);
            AddTaggedLumSearchAttribute(userProperties, "5bf21f198ec345fca1f33d50aa4ca686", "ECG", lsAttributes);
            AddTaggedLumSearchAttribute(userProperties, "638db54ceca649a3b2b1f8b718dd7c65", "DALI", lsAttributes);
            AddTaggedLumSearchAttribute(userProperties, "19202595203c43bc96296475ef67d549", "DMX", lsAttributes);
            AddTaggedLumSearchAttribute(userProperties, "2b255f0f62f04fb195db104e98c420e5", "0..10V", lsAttributes);
            AddTaggedLumSearchAttribute(userProperties, "4cfebe98025c4103b8aab98f827c6cf6", "1..10V", lsAttributes);
            AddTaggedLumSearchAttribute(userProperties, "7be655be1987461d8b3f5489c1dc083a", "White", lsAttributes);
            AddTaggedLumSearchAttribute(userProperties, "453205218e9e470186fc0a48db280635", "Black", lsAttributes);
            AddTaggedLumSearchAttribute(userProperties, "f47a6091b9194be9ba88b264eea2a185", "Silver", lsAttributes);
            AddTaggedLumSearchAttribute(userProperties, "de397c405274483c90b9e1a700c7d523", "Gold", lsAttributes);
            AddTaggedLumSearchAttribute(userProperties, "896b188f719349fca14db46cc6e401ec", "Graphite", lsAttributes);
            AddTaggedLumSearchAttribute(userProperties, "e73cc7cfc23f4a4d9453eb7d083f12dd", "Blue", lsAttributes);
            AddTaggedLumSearchAttribute(userProperties, "bdc31198d0794102b86fe24a7977f8ed", "Green", lsAttributes);
            AddTaggedLumSearchAttribute(userProperties, "d2540fe953204327a4c3e156d3e0e2fb", "Yellow", lsAttributes);
            AddTaggedLumSearchAttribute(userProperties, "7a648c0ddea54fe69382c228b56af36a", "Orange", lsAttributes);
            AddTaggedLumSearchAttribute(userProperties, "5117ac9506564f4ab9b3414c81a46731", "Red", lsAttributes);
            AddTaggedLumSearchAttribute(userProperties, "fb195b5013914073ad77cf030b963b79", "All housing colours", lsAttributes);
        }

        private void AddDxbManufacturerNameUserPorperty(List<UserProperty> userProperties)
        {
            // Only the first manufacturer record is used. Its language-dependent entries with
            // information type 0 are taken as the names.
            var manufacturerInfo = _dba.GetManufacturerInfoList(false).FirstOrDefault();
            var manufacturerNames = manufacturerInfo?.LangDepInfos.Where(i => i.InformationTypeID == 0)?.ToList();
            if (manufacturerNames == null || !manufacturerNames.Any())
            {
                return;
            }

            foreach (var manufacturerName in manufacturerNames)
            {
                // Language 0 holds the base content. Each translation is then added under the same
                // name, with its key converted to a language number.
                userProperties.Add(new UserProperty(
                    "DxbManufacturerName",
                    0,
                    "DxbManufacturerName",
                    manufacturerName.Content));
                if (manufacturerName.Translations == null)
                {
                    break;
                }

                if (!manufacturerName.Translations.Any())
                {
                    return;
                }
                foreach (var translation in manufacturerName.Translations)
                {
                    userProperties.Add(
                        new UserProperty(
                            "DxbManufacturerName",
                            Convert.ToInt16(translation.Key),
                            "DxbManufacturerName",
                            translation.Value));
                }
            }
        }

        private void AddNumericLumSearchAttribute(List<UserProperty> userProperties, string key, string displayName, ConcurrentDictionary<string, ArticleAttribute> lsAttributes)
        {
            if (!lsAttributes.ContainsKey(key))
            {
                return;
            }

            var data = GetNumericAttributeData(key, lsAttributes).ToString(CultureInfo.InvariantCulture);
            userProperties.Add(new UserProperty(key, 0, displayName, data));
        }

        /// <summary>
        /// Null Data is written as "False". Any other value is unboxed as bool and written through
        /// bool.ToString as "True" or "False".
        /// </summary>
        private void AddTaggedLumSearchAttribute(List<UserProperty> userProperties, string key, string displayName, ConcurrentDictionary<string, ArticleAttribute> lsAttributes)
        {
            if (!lsAttributes.ContainsKey(key))
            {
                return;
            }

            var data = GetTaggedAttributeData(key, lsAttributes).ToString();
            userProperties.Add(new UserProperty(key, 0, displayName, data));
        }

        /// <summary>
        /// Only information types 12–21 and 26–35 are copied. These are the same ids that
        /// GetAdditionalTextName maps, so the empty default name is never produced here.
        /// </summary>
        private void AddAdditionalTexts(List<UserProperty> userProperties, Article article)
        {
            var additionalInfoTypeIds = new List<int>()
            {
                12,13,14,15,16,17,18,19,20,21,26,27,28,29,30,31,32,33,34,35
            };

            var langDepInfos = article.LangDepInfos.Where(l => additionalInfoTypeIds.Contains(l.InformationTypeID));

            foreach (var langDepInfo in langDepInfos)
            {
                var userPropertyName = GetAdditionalTextName(langDepInfo.InformationTypeID);
                userProperties.Add(
                    new UserProperty(
                        userPropertyName,
                        0,
                        userPropertyName,
                        langDepInfo.Content));

                // Each translation is added under the same property name, with its key converted
                // to a language number.
                foreach (var translation in langDepInfo.Translations)
                    userProperties.Add(
                        new UserProperty(
                            userPropertyName,
                            Convert.ToInt16(translation.Key),
                            userPropertyName,
                            translation.Value));
            }
        }

        /// <summary>
        /// The action captures the list and the article. Running it later fills the list that
        /// GetUserProperties has already returned.
        /// </summary>
        [Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called", DiagnosticId = "SYSLIB0011", UrlFormat = "https://aka.ms/dotnet-warnings/SYSLIB0011")]
        private void AddLoadAccessoriesCallback(List<UserProperty> userProperties, Article article)
        {
            int articleId = article.ID;
            // One action is kept per article id. If an action is already registered, the new one
            // overwrites it, so only the latest list for that article receives accessories.
            if (!LazyULDAccessories.CallBacks.TryAdd(articleId, new Action(() => AddAccessoryAttributesCallback(userProperties, article))))
            {
                LazyULDAccessories.CallBacks[articleId] = new Action(() => AddAccessoryAttributesCallback(userProperties, article));
            }
        }

        [Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called", DiagnosticId = "SYSLIB0011", UrlFormat = "https://aka.ms/dotnet-warnings/SYSLIB0011")]
        private void AddAccessoryAttributesCallback(List<UserProperty> userProperties, Article article)
        {
            // The action may run after the connection has been closed, so it reopens the
            // connection before any query.
            if (_dba.State == System.Data.ConnectionState.Closed)
            {
                _dba.OpenDBConnection();
            }
            var uldAccessoryContainer = new ULDAccessoryContainer();

            // Each accessory combination of the luminaire is processed. Combinations with no
            // accessories are skipped, which keeps the Aggregate calls in LoadAccessories from
            // running on empty lists.
            foreach (var combinationId in _dba.GetAccessoryCombinationsFromSelectedLuminaire(article.ID, false))
            {
                var combi = new ULDAccessoryCombination();
                var accessoryIds = _dba.GetAccessoriesFromCombination(combinationId, false);
                if (!accessoryIds.Any())
                {
                    continue;
                }
                LoadAccessories(accessoryIds, uldAccessoryContainer, combi, combinationId);

                var modificationNodeId = _dba.GetModificationNodeId(article.ID, combinationId, false);

                // Modifications are gathered from the combination's modification node itself plus
                // every modification in its combi. Those with ReferenceNodeId -1 are then ignored.
                var modifications = new List<Modification>() { _dba.GetModification(modificationNodeId, false) };
                var modificationCombi = _dba.GetModificationCombi(modificationNodeId, false);
                modifications.AddRange(modificationCombi.Modifications);

                foreach (var modification in modifications.Where(x => x.ReferenceNodeId != -1))
                {
                    if (ULDModification.TryCreate(article, modification, FileStorageCallback(uldAccessoryContainer), out var uldModification))
                    {
                        // Within one combination the same accessoryIds list is used each time. The
                        // first modification that succeeds creates the entry, and the ones after
                        // it are merged into that entry.
                        if (uldAccessoryContainer.Modifications.ContainsKey(accessoryIds))
                        {
                            uldAccessoryContainer.Modifications[accessoryIds].Merge(uldModification);
                        }
                        else
                        {
                            uldAccessoryContainer.Modifications.Add(accessoryIds, uldModification);
                        }
                        var langDepInfos = modification.LangDepInfos;
                        // Keeps only dial-defined texts with information type 12–21 or 26–36. They
                        // are sorted by their position in StructureTypeMapping.AdditionalTextIds,
                        // and blank contents are dropped.
                        langDepInfos = langDepInfos.Where(x => x.DialDefined == 1 &&
                                                                (x.InformationTypeID >= 12 && x.InformationTypeID <= 21 ||
                                                                x.InformationTypeID >= 26 && x.InformationTypeID <= 36)).ToList();
                        if (langDepInfos.Any())
                        {
                            langDepInfos = langDepInfos.OrderBy(x => StructureTypeMapping.AdditionalTextIds.IndexOf(x.InformationTypeID)).ToList();
                            // The texts are overwritten on each matching modification, so the last
                            // modification in the loop that has such texts decides the
                            // combination's texts.
                            combi.AdditionalTexts = new List<string>(langDepInfos.Select(x => x.Content).Where(x => !String.IsNullOrWhiteSpace(x)));
                        }
                    }
                    else
                    {
                        // One failed modification aborts the whole action, so no Accessories entry
                        // is added to the list.
                        throw new UldUserdefinedPropertyAccessoryException("The modifications could not be applied - at least one modification reference id could not be found within the article");
                    }
                }
            }
            
            // Added once per run, with language 0, even when the article has no combinations and
            // the container is empty.
            userProperties.Add(new UserProperty("Accessories", 0, "Accessories", uldAccessoryContainer));
        }

        /// <summary>
        /// Loads each accessory and appends it to the container. The combination's Name and Number
        /// are built by joining the language-0 values with " + ", for example "A" and "B" become "A
        /// + B". The caller ensures accessoryIds is never empty.
        /// </summary>
        private void LoadAccessories(List<int> accessoryIds, ULDAccessoryContainer uldAccessoryContainer, ULDAccessoryCombination combi, int combinationId)
        {
            var names = new List<string>();
            var numbers = new List<string>();
            foreach (var accessoryId in accessoryIds)
            {
                var accessory = _dba.GetAccessory(accessoryId, false);
                names.Add(accessory.GetName(0));
                numbers.Add(accessory.GetNumber(0));
                var uldAccessory = new ULDAccessory(accessory, FileStorageCallback(uldAccessoryContainer), SpectraStorageCallback(uldAccessoryContainer));
                uldAccessoryContainer.Accessories.Add(uldAccessory);
            }

            combi.Name = names.Aggregate((a, b) => a + " + " + b);
            combi.Number = numbers.Aggregate((a, b) => a + " + " + b);
            combi.Id = combinationId;

            uldAccessoryContainer.Combinations.Add(combi);
        }

        /// <summary>
        /// Returns a storing function for files. Null entries are skipped. A file whose id is
        /// already in the container returns that id. A file whose content hash matches a stored
        /// file returns the stored file's id. Any other file is compressed, added and returns its
        /// own id. Example: two new files with identical bytes and ids 4 and 9 both resolve to 4.
        /// </summary>
        private Func<IEnumerable<Structure.File>, List<int>> FileStorageCallback(ULDAccessoryContainer uldAccessoryContainer)
        {
            return (structureFiles) =>
            {
                var filesIds = new List<int>();
                foreach (var structureFile in structureFiles)
                {
                    if (structureFile is null)
                    {
                        continue;
                    }

                    //check if file already exists in the ULDAccessoryContainer
                    var fileAlreadyInCollection = uldAccessoryContainer.Files.FirstOrDefault(x => x.Id == structureFile.ID);
                    if (fileAlreadyInCollection != null)
                    {
                        filesIds.Add(structureFile.ID);
                        continue;
                    }

                    // Deduplication by content only runs after the id lookup has failed. The hash
                    // is taken over the raw bytes, not the compressed form.
                    string hash = CalculateMD5(structureFile.BinaryContent);
                    fileAlreadyInCollection = uldAccessoryContainer.Files.FirstOrDefault(x => x.Hash == hash);
                    if (fileAlreadyInCollection != null)
                    {
                        filesIds.Add(fileAlreadyInCollection.Id);
                        continue;
                    }

                    var file = new ULDAccessoryContainerFile
                    {
                        Id = structureFile.ID,
                        Type = structureFile.FileCategory,
                        CompressedBase64Content = Convert.ToBase64String(Compress(structureFile.BinaryContent)),
                        Hash = hash
                    };

                    filesIds.Add(file.Id);
                    uldAccessoryContainer.Files.Add(file);
                }

                return filesIds;
            };
        }

        /// <summary>
        /// Same id-then-hash deduplication as the file storage function. Spectra share the
        /// container's Files collection, so a spectrum can match a stored file by id or hash and
        /// the reverse.
        /// </summary>
        private Func<IEnumerable<Spectrum>, List<int>> SpectraStorageCallback(ULDAccessoryContainer uldAccessoryContainer)
        {
            return (spectraFiles) =>
            {
                var filesIds = new List<int>();
                foreach (var spectrumFile in spectraFiles)
                {
                    if (spectrumFile is null)
                    {
                        continue;
                    }

                    //check if file already exists in the ULDAccessoryContainer
                    var fileAlreadyInCollection = uldAccessoryContainer.Files.FirstOrDefault(x => x.Id == spectrumFile.ID);
                    if (fileAlreadyInCollection != null)
                    {
                        filesIds.Add(spectrumFile.ID);
                        continue;
                    }

                    // The hash is taken over the ASCII bytes of the text content.
                    string hash = CalculateMD5(Encoding.ASCII.GetBytes(spectrumFile.Content));
                    fileAlreadyInCollection = uldAccessoryContainer.Files.FirstOrDefault(x => x.Hash == hash);
                    if (fileAlreadyInCollection != null)
                    {
                        filesIds.Add(fileAlreadyInCollection.Id);
                        continue;
                    }

                    var file = new ULDAccessoryContainerSpectrum
                    {
                        Id = spectrumFile.ID,
                        SpectrumType = spectrumFile.Type,
                        Label = spectrumFile.Label,
                        CompressedBase64Content = Convert.ToBase64String(Compress(spectrumFile.Content)),
                        Hash = hash
                    };

                    filesIds.Add(file.Id);
                    uldAccessoryContainer.Files.Add(file);
                }

                return filesIds;
            };
        }

        /// <summary>
        /// Returns the 16-byte MD5 digest as 32 lowercase hex characters with no dashes.
        /// </summary>
        private string CalculateMD5(byte[] content)
        {
            using (var md5 = MD5.Create())
            {
                using (var stream = new MemoryStream(content))
                {
                    return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "").ToLowerInvariant();
                }
            }
        }

        /// <summary>
        /// Writes the string as UTF-8 through GZip. The GZip stream leaves the memory stream open
        /// and is disposed before ToArray. Without that order the GZip trailer would not be written
        /// and the result would be truncated.
        /// </summary>
        public byte[] Compress(string content)
        {
            using (MemoryStream compressedStream = new MemoryStream())
            {
                using (GZipStream gZipStream = new GZipStream(compressedStream, CompressionLevel.Optimal, true))
                using (StreamWriter streamWriter = new StreamWriter(gZipStream, Encoding.UTF8))
                {
                    streamWriter.Write(content);
                    streamWriter.Flush();
                }
                return compressedStream.ToArray();
            }
        }

        /// <summary>
        /// Binary data is first turned into Base64 text and then gzipped. After decompression, the
        /// content is a Base64 string and not the raw bytes.
        /// </summary>
        private byte[] Compress(byte[] data)
        {
            var base64String = Convert.ToBase64String(data);
            return Compress(base64String);
        }

        /// <summary>
        /// Expects the key to be present. Both callers check ContainsKey before calling, otherwise
        /// the indexer would throw KeyNotFoundException.
        /// </summary>
        private double GetNumericAttributeData(string replicationId, ConcurrentDictionary<string, ArticleAttribute> lsAttributes)
        {
            var data = lsAttributes[replicationId].Data;
            return data == null ? 0 : Convert.ToDouble(data);
        }

        private bool GetTaggedAttributeData(string replicationId, ConcurrentDictionary<string, ArticleAttribute> lsAttributes)
        {
            var data = lsAttributes[replicationId].Data;
            // A non-null value that is not a boxed bool throws InvalidCastException.
            return data != null && (bool)data;
        }

        /// <summary>
        /// Maps ids 12–21 to AdditionalText1–10 and ids 26–35 to AdditionalText11–20. Any other id
        /// gives an empty name.
        /// </summary>
        private string GetAdditionalTextName(int languageDependentInfoTypeId)
        {
            switch (languageDependentInfoTypeId)
            {
                case 12: return "AdditionalText1";
                case 13: return "AdditionalText2";
                case 14: return "AdditionalText3";
                case 15: return "AdditionalText4";
                case 16: return "AdditionalText5";
                case 17: return "AdditionalText6";
                case 18: return "AdditionalText7";
                case 19: return "AdditionalText8";
                case 20: return "AdditionalText9";
                case 21: return "AdditionalText10";
                case 26: return "AdditionalText11";
                case 27: return "AdditionalText12";
                case 28: return "AdditionalText13";
                case 29: return "AdditionalText14";
                case 30: return "AdditionalText15";
                case 31: return "AdditionalText16";
                case 32: return "AdditionalText17";
                case 33: return "AdditionalText18";
                case 34: return "AdditionalText19";
                case 35: return "AdditionalText20";
                default: return string.Empty;
            }
        }
    }
}
