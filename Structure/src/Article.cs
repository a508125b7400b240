/*
 * Holds one catalogue article as a serializable node: scalar attributes live in the base class's
 * info-value store keyed by InfoTypes, and translated texts live in its language-dependent store
 * keyed by language ID. File-valued properties pick entries out of the inherited file list by
 * category or node subtype. The ULD methods each call ULDEngine.GetDataItems(this) and walk data
 * items, then LEOs, then default and optional lamp data, to collect lamps, equipment, flux and a
 * photometry file. SortChildItemsBySortNo recursively orders nested child lists by SortNo. The
 * finalizer drops a callback registered under this article's ID in LazyULDAccessories.CallBacks.
 */
using Dial.PhotometrySuite.Core.Public;
using Dial.PhotometrySuite.Import.Public;
using GeometricUtilities;
using Structure.LUMsearchManufFeatures;
using Structure.LUMsearchManufFeatures.Container;
using Structure.ULDAccessories;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using StructureEnums;
namespace Structure
{
    [Serializable]
    public class Article : BasicFilesObject, ICloneable
    {
        public int ProductTypeID
        {
            // The value is stored as a double, so the cast to int truncates; an unset entry reads
            // as 0.
            get { return (int)GetDialDefinedInfoValue(InfoTypes.ProductTypeID, 0.0); }
            set { SetDialDefinedInfoValue(InfoTypes.ProductTypeID, (double)value); }
        }

        public string Ean
        {
            get { return GetDialDefinedInfoValue(InfoTypes.Ean, string.Empty); }
            set { SetDialDefinedInfoValue(InfoTypes.Ean, value); }
        }

        public List<string> BatteryPowerSupplyValues
        {
            get
            {
                // When nothing is stored, the default "None" comes back as a one-element list
                // ["None"], not an empty list.
                var batteryPowerSupplyValuesString = GetDialDefinedInfoValue(InfoTypes.BatteryPowerSupply, "None");
                return batteryPowerSupplyValuesString.Split(';').ToList();
            }
            set
            {
                // Aggregate with no seed joins the entries with ';' and throws
                // InvalidOperationException on an empty list, so callers must pass at least one
                // value.
                string batteryPowerSupplyValuesString = value.Aggregate((l, t) => l + ";" + t.Replace(',', '.'));
                SetDialDefinedInfoValue(InfoTypes.BatteryPowerSupply, batteryPowerSupplyValuesString);
            }
        }

        public List<string> ElectricCurrentValues
        {
            get
            {
                var electiCurrentString = GetDialDefinedInfoValue(InfoTypes.ElectricCurrent, string.Empty);

                // An unset or blank entry yields an empty list rather than [""], which a plain
                // Split would return.
                if (string.IsNullOrWhiteSpace(electiCurrentString)) return new List<string>();
                else return electiCurrentString.Split(';').ToList();
            }
            set
            {
                // The same ';' join as the battery setter, again requiring a non-empty list; for
                // ["0.5", "0.7"] the stored text is "0.5;0.7".
                string electricCurrentString = value.Aggregate((l, t) => l + ";" + t);
                SetDialDefinedInfoValue(InfoTypes.ElectricCurrent, electricCurrentString);
            }
        }

        public List<UserProperty> UserProperties { get; set; }
        /// <summary>
        /// The setter is internal, so only this assembly can assign the update identifier.
        /// </summary>
        public string UpdateGUID { get { return GetDialDefinedInfoValue(InfoTypes.UpdateGUI, string.Empty); } internal set { SetDialDefinedInfoValue(InfoTypes.UpdateGUI, value); } }

        /// <summary>
        /// Gets or sets the file with FileCategory == 7
        /// </summary>
        /// <value>The ULD file.</value>
        public File ULDFile
        {
            get
            {
                // Returns the first file whose FileCategory is 7; any later category-7 entries are
                // ignored.
                foreach (File file in m_Files)
                {
                    if (file.FileCategory == 7)
                        return file;
                }
                return null;
            }
            set
            {
                // Removes every category-7 entry before appending the new file. The i--
                // re-examines the index that the removal shifted: for [A(7), B(3), C(7)], A goes,
                // B is checked at index 0, C at index 1 is removed, leaving [B].
                for (int i = 0; i < m_Files.Count; i++)
                {
                    if (m_Files[i].FileCategory == 7)
                    {
                        m_Files.RemoveAt(i);
                        i--;
                    }
                }
                // The new file always goes at the end of the list, whatever position the replaced
                // entry held.
                m_Files.Add(value);
            }
        }

        /// <summary>
        /// Clones this involved object. This very method serializes the object into a save place and clones it in proper order.
        /// </summary>
        /// <returns>The cloned object</returns>
        [Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called", DiagnosticId = "SYSLIB0011", UrlFormat = "https://aka.ms/dotnet-warnings/SYSLIB0011")]
        public object Clone()
        {
            object article;

            // Produces a deep copy by round-tripping the whole object graph reachable from
            // serializable fields through BinaryFormatter in memory.
            using (MemoryStream memStream = new MemoryStream())
            {
                BinaryFormatter binaryFormatter = new BinaryFormatter();
                binaryFormatter.Serialize(memStream, this);

                // Rewinding is required because Serialize leaves the position at the end of the
                // stream, and Deserialize would otherwise read nothing.
                memStream.Position = 0;
                article = binaryFormatter.Deserialize(memStream);

                memStream.Close();
            }
            return article;
        }

        /// <summary>
        /// Returns the name of any group-node of the article which has the n-type as defined in groupType
        /// </summary>
        /// <param name="groupType"></param>
        /// <param name="langID"></param>
        /// <returns></returns>
        public string Dx4GetFamiliyName(NodeSubTypes groupType, int langID)
        {
            string name = "";

            // Every group is visited, so when several groups share the subtype, the name of the
            // last one wins. Returns "" when no group matches.
            foreach (Group grp in this.Groups)
            {
                if (grp.NodeSubType == (int)groupType)
                {
                    name = grp.GetName(langID);
                }
            }
            return name;
        }

        /// <summary>
        /// Returns the name of any group-node of the article which has the n-type as defined in groupType
        /// </summary>
        /// <param name="groupType"></param>
        /// <param name="langID"></param>
        /// <returns></returns>
        public string Dx4GetAssortmentName(NodeSubTypes groupType, int langID)
        {
            // Runs the same lookup as Dx4GetFamiliyName; the two names differ only in the group
            // subtype the caller passes.
            return Dx4GetFamiliyName(groupType, langID);
        }

        #region CAT File Attributes

        public List<string> GetInternalMarks()
        {
            // Internal marks are a multi-valued info entry; the four methods below read, clear,
            // delete from and append to that one list.
            return GetDialDefinedInfoValueList(InfoTypes.InternalMarks, string.Empty);
        }

        public void ClearInternalMarks()
        {
            ClearDialDefinedInfoList(InfoTypes.InternalMarks);
        }

        public void DeleteInternalMark(string value)
        {
            DeleteDialDefinedInfoFromList(InfoTypes.InternalMarks, value);
        }

        public void AddInternalMark(string value)
        {
            AddDialDefinedInfoToList(InfoTypes.InternalMarks, value);
        }

        public string GetNumber(int langID = 0)
        {
            // langID defaults to 0 here and in GetName, so callers without a language get the
            // language-0 text.
            return GetDialDefinedLDIString(LanguageDependentInfoTypes.ProductionItemNumber, langID);
        }

        public string GetDescription(int langID)
        {
            return GetDialDefinedLDIString(LanguageDependentInfoTypes.Description, langID);
        }

        public string GetAdvertisementText(int langID)
        {
            return GetDialDefinedLDIString(LanguageDependentInfoTypes.AdvertisementText, langID);
        }

        public string GetName(int langID = 0)
        {
            return GetDialDefinedLDIString(LanguageDependentInfoTypes.Name, langID);
        }

        public void SetName(int langID, string name)
        {
            SetDialDefinedLDIString(LanguageDependentInfoTypes.Name, langID, name);
        }

        public void SetDescription(int langID, string description)
        {
            SetDialDefinedLDIString(LanguageDependentInfoTypes.Description, langID, description);
        }

        public void SetAdvertisementText(int langID, string advertisementText)
        {
            SetDialDefinedLDIString(LanguageDependentInfoTypes.AdvertisementText, langID, advertisementText);
        }

        public void SetNumber(int langID, string number)
        {
            SetDialDefinedLDIString(LanguageDependentInfoTypes.ProductionItemNumber, langID, number);
        }
        #endregion Catalog-File specific
        #region ULD File specific
        public List<LampGeometry> GetLamps()
        {
            // Collects the default lamp of each LEO first, then its optional lamps, and skips null
            // lamp data and null lamps.
            var tmpDataItem = ULDEngine.GetDataItems(this);
            var ls = new List<LampGeometry>();
                        
            if (tmpDataItem.Count > 0)
            {
                foreach (var u1 in tmpDataItem)
                {

                    foreach (var u2 in u1.LEOList)
                    {
                        if (u2.LampData?.Lamp != null)
                            ls.Add(u2.LampData.Lamp);


                        var additionalLamps = u2.LampDataOptionals;
                        if (additionalLamps != null && additionalLamps.Count > 0)
                        {
                            // Sorts the LEO's optional list in place with its default comparer, so
                            // calling this method reorders the article's own data, not just the
                            // returned list.
                            u2.LampDataOptionals.Sort();
                            foreach (LampData ld in u2.LampDataOptionals)
                            {
                                if (ld != null && ld.Lamp != null)
                                {
                                    ls.Add(ld.Lamp);
                                }
                            }
                        }
                    }
                }
            }
            return ls;
        }

        public void SortLamps(IObjectModificator<Article> sorter)
        {
            if (sorter != null)
            {
                sorter.Modify(this);
            }
        }

        public List<Equipment> GetEquipments()
        {
            // Walks the same path as GetLamps but gathers equipment instead, and leaves the
            // optional list in its stored order.
            var tmpDataItem = ULDEngine.GetDataItems(this);
            var el = new List<Equipment>();
            if (tmpDataItem.Count > 0)
            {
                foreach (var u1 in tmpDataItem)
                {
                    foreach (var u2 in u1.LEOList)
                    {
                        if (u2.LampData?.Equip != null)
                            el.Add(u2.LampData.Equip);

                        var additionalLamps = u2.LampDataOptionals;
                        if (additionalLamps != null && additionalLamps.Count > 0)
                        {
                            foreach (LampData ld in u2.LampDataOptionals)
                            {
                                if (ld != null && ld.Equip != null)
                                {
                                    el.Add(ld.Equip);
                                }
                            }
                        }

                    }
                }
            }
            return el;
        }

        public List<DataItem> GetDataItems() => ULDEngine.GetDataItems(this);

        public List<LampData> GetLampData()
        {
            var tmpDataItem = ULDEngine.GetDataItems(this);
            var ld = new List<LampData>();

            // With no data items, this returns the empty list early; the braces below only form a
            // plain block.
            if (tmpDataItem.Count <= 0) return ld;
            {
                foreach (var dataItem in tmpDataItem)
                {
                    foreach (var leo in dataItem.LEOList)
                    {
                        if (leo.LampData != null)
                        {
                            ld.Add(leo.LampData);
                        }

                        var additionalLamps = leo.LampDataOptionals;
                        // Optional entries are appended after the LEO's default entry, so list
                        // order is data item, then LEO, then default before optionals.
                        if (additionalLamps == null || additionalLamps.Count <= 0) continue;
                        foreach (LampData ldItem in leo.LampDataOptionals)
                        {
                            if (ldItem != null)
                            {
                                ld.Add(ldItem);
                            }
                        }
                    }
                }
            }
            return ld;
        }

        public Equipment GetDefaultEquipment()
        {
            List<LampData> all = GetLampData();
            // Prefers the first lamp data whose equipment has SortNo 0. Otherwise it returns the
            // first entry overall, which requires at least one lamp data.
            var bySortNo = all.Where(x => x.Equip.SortNo == 0).ToArray();
            if (bySortNo.Any())
            {
                return bySortNo[0].Equip;
            }
            return all[0].Equip;
        }

        public LampGeometry GetDefaultLamp()
        {
            List<DataItem> all;
            // The placeholder returned when no lamp is found holds an empty LampDataObj, so
            // callers get an object rather than null in that case.
            LampGeometry proposal = new LampGeometry { LampData = new LampDataObj()};
            try
            {
                // Any failure while building data items is swallowed and treated as an article
                // without ULD data.
                all = ULDEngine.GetDataItems(this);
            }
            catch (Exception)
            {
                all = new List<DataItem>();
            }
            foreach (DataItem di in all)
            {
                if (all.Count == 1 && di.LEOList.Count == 0)
                    continue;

                foreach (LEO l in di.LEOList)
                {
                    if (l.LampData != null)
                    {
                        // proposal is overwritten by every lamp seen, so without a SortNo-1 match
                        // the last lamp visited is returned; this can be null when a default
                        // LampData has no Lamp.
                        proposal = l.LampData.Lamp;
                        if (l.LampData.Equip.SortNo == 1)
                            return l.LampData.Lamp;
                    }

                    var additionalLamps = l.LampDataOptionals;
                    if (additionalLamps != null && additionalLamps.Count > 0)
                    {
                        foreach (LampData ld in l.LampDataOptionals)
                        {
                            proposal = ld.Lamp;

                            // Returns at the first equipment with SortNo 1. Example: default
                            // SortNo 2 with optionals SortNo 3 and 1 returns the SortNo-1
                            // optional; with optionals 3 and 4 it returns the SortNo-4 lamp, the
                            // last one seen.
                            if (ld.Equip.SortNo == 1)
                                return ld.Lamp;
                        }
                    }
                }
            }
            return proposal;
        }

        public File GetDefaultPhotometry()
        {
            // Selects the data item with the lowest Geo.SortNo among those that have LEOs, then
            // its LEO with the lowest surface SortNo. First() throws when no data item has a LEO.
            var leo = ULDEngine.GetDataItems(this)
                               .Where(x => x.LEOList.Any())
                               .OrderBy(x => x.Geo.SortNo)
                               .First()
                               .LEOList
                               .OrderBy(x => x.LightEmittingSurface.SortNo)
                               .First();

            // The collection initializer appends the default lamp data after the optionals.
            // Because OrderBy is stable, an optional with the same Equip.SortNo as the default is
            // picked before it.
            var lampData = new List<LampData>(leo.LampDataOptionals ?? Enumerable.Empty<LampData>()) { leo.LampData }
                                                              .Where(data => data != null)
                                                              .OrderBy(lamp => lamp.Equip.SortNo)
                                                              .First();
            return GetPhotometricData(leo, lampData);
        }

        public double GetLuminaireLuminousFlux()
        {
            // Total flux is the sum of GetFluxFromLeo over every LEO in every data item; with no
            // data items the result is 0.
            var allDataItems = ULDEngine.GetDataItems(this);
            double luminaireFlux = 0.0;

            foreach (var dataItem in allDataItems)
            {
                foreach (var leo in dataItem.LEOList)
                {
                    double flux = GetFluxFromLeo(leo);
                    luminaireFlux += flux;
                }
            }

            return luminaireFlux;
        }

        private double GetFluxFromLeo(LEO leo)
        {
            double flux = 0.0;
            var defaultLampData = leo.LampData;
            var optionalLampData = leo.LampDataOptionals;

            // Sources are tried in a fixed order: the default lamp, then the optional lamps, then
            // the module channels; when none applies, flux stays 0.
            if (defaultLampData != null && defaultLampData.Lamp != null)
            {
                // Lamp count times single-lamp flux; for example, 2 lamps of 1000 give 2000 before
                // the light output ratio is applied.
                flux = defaultLampData.Equip.NoLamps * defaultLampData.Lamp.LampData.Flux;
            }
            else if (optionalLampData != null && optionalLampData.Any())
            {
                flux = GetFluxFromOptionals(optionalLampData);
            }
            else if (defaultLampData?.Module != null
                && defaultLampData.Module.Channels.Any())
            {
                // Module flux adds flux × NoLamps over all channels; channels of 500×2 and 300×1
                // give 1300.
                flux = defaultLampData.Module.Channels.Sum(c => c.Lamp.LampData.Flux * c.Equipment.NoLamps);
            }
            // Every source is scaled by the ratio parsed from the surface's LDC file, so the 2000
            // above becomes 2000 × ratio. The LDC is parsed again on every call.
            flux *= GetLor(leo.LightEmittingSurface.LDC);
            return flux;
        }

        private double GetFluxFromOptionals(List<LampData> lampDataOptionals)
        {
            double flux = 0.0;
            // Picks the first optional whose equipment is marked default, otherwise the first
            // optional.
            var ld = lampDataOptionals.Any(ld => ld.Equip.IsDefault)
                ? lampDataOptionals.First(ld => ld.Equip.IsDefault) 
                : lampDataOptionals.First();
            if (ld != null)
            {
                var defaultFlux = ld.Lamp.LampData.Flux;
                var standardLampId = ld.Equip.StandardLampID;
                // A StandardLampID of -1 or less means the chosen entry's own lamp flux is used.
                // Otherwise the flux comes from the optional whose lamp has that ID. Example: the
                // default entry has 3 lamps and standard ID 7, and the lamp with ID 7 has flux
                // 900, giving 2700.
                if (standardLampId > -1)
                {
                    defaultFlux = this.GetLampFlux(lampDataOptionals, standardLampId);
                }

                flux = ld.Equip.NoLamps * defaultFlux;
            }
            return flux;
        }

        private double GetLampFlux(List<LampData> lampDataOptionals, int standardLampId)
        {
            double defaultFlux;
            // When no optional carries the requested lamp ID, this falls back to the first
            // optional's lamp flux.
            if (lampDataOptionals.Any(la => la.Lamp.ID == standardLampId))
            {
                defaultFlux = lampDataOptionals
                    .First(la => la.Lamp.ID == standardLampId).Lamp
                    .LampData.Flux;
            }
            else
            {
                defaultFlux = lampDataOptionals.First().Lamp.LampData.Flux;
            }

            return defaultFlux;
        }

        private double GetLor(File file)
        {
            // The parser reads the LDC bytes, and the result is cast to IEulumdat; a result of any
            // other type makes the cast throw InvalidCastException.
            IPhotometryParser photometryParser = Dial.PhotometrySuite.Import.Module.CreatePhotometryParser(LorReturnMode.ReturnNof0);
            IEulumdat ldt = (IEulumdat)photometryParser.Parse(new MemoryStream(file.BinaryContent), false);
            return ldt.LightOutputRatio;
        }

        private File GetPhotometricData(LEO leo, LampData lampData)
        {
            // Override requires both the surface and the equipment to allow it; otherwise the
            // surface LDC is returned.
            if (leo.LightEmittingSurface.LampCanOverridePhotometry && lampData.Equip.LampCanOverridePhotometry)
            {
                // Within an override, the order is the equipment's photometry, then the lamp's,
                // then the equipment of the module channel with the lowest SortNo. Files with null
                // content are skipped.
                if (lampData.Equip.PhotometryFile?.BinaryContent != null)
                {
                    return lampData.Equip.PhotometryFile;
                }

                if (lampData.Lamp?.PhotometryFile?.BinaryContent != null)
                {
                    return lampData.Lamp.PhotometryFile;
                }

                var channel = lampData.Module?.Channels?.OrderBy(x => x.SortNo).FirstOrDefault();

                if (channel?.Equipment.PhotometryFile?.BinaryContent != null)
                {
                    return channel.Equipment.PhotometryFile;
                }
                return leo.LightEmittingSurface.LDC;
            }
            return leo.LightEmittingSurface.LDC;
        }

        public Vector3D GetFirstDataItemWithLeoDimensionsInMeter()
        {
            // Uses the same data-item choice as GetDefaultPhotometry and throws when no data item
            // has a LEO. The sizes are copied as stored, with no unit conversion here.
            var firstDataItem = ULDEngine.GetDataItems(this)
                    .Where(x => x.LEOList.Any())
                    .OrderBy(x => x.Geo.SortNo)
                    .First();

            return new GeometricUtilities.Vector3D
            {
                X = firstDataItem.Geo.SizeX,
                Y = firstDataItem.Geo.SizeY,
                Z = firstDataItem.Geo.SizeZ
            };
        }
        #endregion // ULD File specific
        #region CAD File specific
        /// <summary>
        /// Gets or sets the CAD file of the article
        /// </summary>
        /// <value>The CAD file.</value>
        public File M4D
        {
            get
            {
                // Null entries in the file list are skipped, and the first entry with the CAD
                // subtype is returned.
                foreach (File file in Files)
                {
                    if (file != null && file.NodeSubType == (int)StructureEnums.NodeSubTypes.CADFile)
                        return file;
                }
                return null;
            }
            set
            {
                // The first CAD entry is replaced in place, so it keeps its list position, and the
                // new file is stamped with the CAD subtype. Null removes only that first CAD
                // entry. With no CAD entry, a non-null file is appended and null changes nothing.
                bool bResult = false;
                for (int i = 0; i < Files.Count; i++)
                {
                    if (Files[i] != null && Files[i].NodeSubType == (int)StructureEnums.NodeSubTypes.CADFile)
                    {
                        if (value == null)
                        {
                            Files.RemoveAt(i);
                            break;
                        }
                        value.NodeSubType = (int)StructureEnums.NodeSubTypes.CADFile;
                        Files[i] = value;
                        bResult = true;
                        break;
                    }
                }
                if (!bResult && value != null)
                {
                    value.NodeSubType = (int)StructureEnums.NodeSubTypes.CADFile;
                    Files.Add(value);
                }
            }
        }


        /// <summary>
        /// Gets or sets the picture file of the article
        /// </summary>
        /// <value>The picture file.</value>
        public File Picture
        {
            get
            {
                foreach (File file in Files)
                {
                    if (file != null && file.NodeSubType == (int)StructureEnums.NodeSubTypes.PictureFile)
                        return file;
                }
                return null;
            }
            // Uses the same replace-in-place, remove-on-null and append-if-missing rules as M4D,
            // keyed on the picture subtype.
            set
            {
                bool bResult = false;
                for (int i = 0; i < Files.Count; i++)
                {
                    if (Files[i] != null && Files[i].NodeSubType == (int)StructureEnums.NodeSubTypes.PictureFile)
                    {
                        if (value == null)
                        {
                            Files.RemoveAt(i);
                            break;
                        }
                        value.NodeSubType = (int)StructureEnums.NodeSubTypes.PictureFile;
                        Files[i] = value;
                        bResult = true;
                        break;
                    }
                }
                if (!bResult && value != null)
                {
                    value.NodeSubType = (int)StructureEnums.NodeSubTypes.PictureFile;
                    Files.Add(value);
                }
            }
        }
        #endregion // CAD File specific

        #region Instance variables

        /// <summary>
        /// Status, the lists and the nodes below are plain auto-properties, stored apart from the
        /// info-value entries used by the computed properties.
        /// </summary>
        public int Status { get; set; }

        public List<DesignCategory> DesignCategories { get; set; }
        public List<Group> Groups { get; set; }
        public List<Region> Regions { get; set; }

        public List<GeometryOptional> GeometryOptionals { get; set; }

        public int ArticleInfoID { get; set; }

        public List<GeometryCombiOptional> GeometryCombiOptionals { get; set; }

        /// <summary>
        /// No constructor sets either mounting node, so both start as null.
        /// </summary>
        public Mounting MountingNode { get; set; }
        public MountingOptional MountingOptionalsNode { get; set; }

        public string InternalIdentifier { get; set; }
        public string Manufacturer { get; set; }
        public DateTime TimeStamp { get; set; }
        public DateTime LastModified { get; set; }

        public List<GeometryCombi> GeometryCombis { get; set; }
        public List<Geometry> Geometries { get; set; }
        public List<LUMsearchApplication> LUMSearchApplications { get; set; }


        public string NominalVoltage
        {
            get { return GetDialDefinedInfoValue(InfoTypes.NominalVoltage, string.Empty); }
            set { SetDialDefinedInfoValue(InfoTypes.NominalVoltage, value); }
        }

        public string IkRating
        {
            get { return GetDialDefinedInfoValue(InfoTypes.IkRating, string.Empty); }
            set { SetDialDefinedInfoValue(InfoTypes.IkRating, value); }
        }

        public string ApplianceClass
        {
            get { return GetDialDefinedInfoValue(InfoTypes.ApplianceClass, string.Empty); }
            set { SetDialDefinedInfoValue(InfoTypes.ApplianceClass, value); }
        }

        public DateTime ExpirationDate
        {
            get
            {
                // An unset entry reads as today's date, and unparseable text reads as
                // DateTime.MinValue because TryParse's result is ignored. Any exception gives
                // DateTime.Now including the time of day.
                try
                {
                    var dateString = GetDialDefinedInfoValue(InfoTypes.ExpirationDate, string.Empty);

                    if (string.IsNullOrEmpty(dateString))
                    {
                        return DateTime.Now.Date;
                    }

                    // Parsing uses the current culture, like the setter, so stored text reads back
                    // reliably only while the culture stays the same.
                    DateTime.TryParse(dateString, out var resultDate);
                    return resultDate;
                }
                catch { return DateTime.Now; }
            }
            set
            {
                try
                {
                    // Only the date part is stored, and it is formatted with the current culture.
                    var date = Convert.ToString(value.Date, CultureInfo.CurrentCulture);
                    SetDialDefinedInfoValue(InfoTypes.ExpirationDate, date);
                }
                catch
                {
                    // When formatting fails, today's date is stored instead of the given value.
                    var date = Convert.ToString(DateTime.Now.Date, CultureInfo.CurrentCulture);
                    SetDialDefinedInfoValue(InfoTypes.ExpirationDate, date);
                }
            }
        }

        /// <summary>
        /// These return the whole language-dependent entries, whereas GetName, GetNumber and
        /// GetDescription return one language's string.
        /// </summary>
        public LanguageDependentInformation Name => GetDialDefinedLDI(LanguageDependentInfoTypes.Name);

        public LanguageDependentInformation Number => GetDialDefinedLDI(LanguageDependentInfoTypes.ProductionItemNumber);

        public LanguageDependentInformation Description => GetDialDefinedLDI(LanguageDependentInfoTypes.Description);

        public LUMsearchManufFeatures.LUMsearchManufFeatures LUMSearchManufFeatures { get; private set; }
        public double Price
        {
            get
            {
                return GetDialDefinedInfoValue(InfoTypes.Price, 0.0);
            }
            set
            {
                // Zero clears the stored entry instead of writing 0, and the getter then returns
                // its default of 0.0. Reading after setting 0 therefore still yields 0, but
                // nothing is persisted.
                if (value.Equals(0))
                {
                    ClearDialDefinedInfoList(InfoTypes.Price);
                }
                else
                {
                    SetDialDefinedInfoValue(InfoTypes.Price, value);
                }
            }
        }

        public string Currency
        {
            get
            {
                return GetDialDefinedInfoValue(InfoTypes.Currency, string.Empty);
            }
            set
            {
                SetDialDefinedInfoValue(InfoTypes.Currency, value);
            }
        }

        #endregion
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="Article"/> class.
        /// </summary>
        public Article()
        {
            // Every constructor sets up the same empty lists, ArticleInfoID -1 and the Article
            // node type; they differ only in ID, internal identifier and time stamps.
            GeometryCombiOptionals = new List<GeometryCombiOptional>();
            ArticleInfoID = -1;
            Groups = new List<Group>();
            DesignCategories = new List<DesignCategory>();
            GeometryOptionals = new List<GeometryOptional>();
            Geometries = new List<Geometry>();
            GeometryCombis = new List<GeometryCombi>();
            TimeStamp = DateTime.UtcNow;
            LastModified = DateTime.UtcNow;
            Manufacturer = string.Empty;
            this.InternalIdentifier = string.Empty;
            NodeType = (int)NodeTypes.Article;
            // The features object is created with a reference to this article, so its lifetime
            // follows the article.
            LUMSearchManufFeatures = new LUMsearchManufFeatures.LUMsearchManufFeatures(this);
            LUMSearchApplications = new List<LUMsearchApplication>();
            Regions = new List<Region>();
            UserProperties = new List<UserProperty>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Article"/> class.
        /// </summary>
        /// <param name="id">The id.</param>
        public Article(int id)
        {
            GeometryCombiOptionals = new List<GeometryCombiOptional>();
            ArticleInfoID = -1;
            Groups = new List<Group>();
            DesignCategories = new List<DesignCategory>();
            GeometryOptionals = new List<GeometryOptional>();
            Geometries = new List<Geometry>();
            GeometryCombis = new List<GeometryCombi>();
            TimeStamp = DateTime.UtcNow;
            LastModified = DateTime.UtcNow;
            Manufacturer = string.Empty;
            this.InternalIdentifier = string.Empty;
            // The ID is written to the base field m_ID, and the finalizer later uses the same ID
            // to remove the callback entry.
            m_ID = id;
            NodeType = (int)NodeTypes.Article;
            LUMSearchManufFeatures = new LUMsearchManufFeatures.LUMsearchManufFeatures(this);
            LUMSearchApplications = new List<LUMsearchApplication>();
            Regions = new List<Region>();
            UserProperties = new List<UserProperty>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Article"/> class.
        /// </summary>
        /// <param name="internalIdentifier">The internal identifier.</param>
        public Article(string internalIdentifier)
        {
            GeometryCombiOptionals = new List<GeometryCombiOptional>();
            ArticleInfoID = -1;
            Groups = new List<Group>();
            DesignCategories = new List<DesignCategory>();
            GeometryOptionals = new List<GeometryOptional>();
            Geometries = new List<Geometry>();
            GeometryCombis = new List<GeometryCombi>();
            TimeStamp = DateTime.UtcNow;
            LastModified = DateTime.UtcNow;
            Manufacturer = string.Empty;
            NodeType = (int)NodeTypes.Article;
            // A null internalIdentifier is stored as given; only the constructors without this
            // parameter default it to the empty string.
            this.InternalIdentifier = internalIdentifier;
            LUMSearchManufFeatures = new LUMsearchManufFeatures.LUMsearchManufFeatures(this);
            LUMSearchApplications = new List<LUMsearchApplication>();
            Regions = new List<Region>();
            UserProperties = new List<UserProperty>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Article"/> class.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="internalIdentifier">The internal identifier.</param>
        public Article(int id, string internalIdentifier)
        {
            GeometryCombiOptionals = new List<GeometryCombiOptional>();
            ArticleInfoID = -1;
            Groups = new List<Group>();
            DesignCategories = new List<DesignCategory>();
            GeometryOptionals = new List<GeometryOptional>();
            Geometries = new List<Geometry>();
            GeometryCombis = new List<GeometryCombi>();
            TimeStamp = DateTime.UtcNow;
            LastModified = DateTime.UtcNow;
            Manufacturer = string.Empty;
            NodeType = (int)NodeTypes.Article;
            m_ID = id;
            InternalIdentifier = internalIdentifier;
            LUMSearchManufFeatures = new LUMsearchManufFeatures.LUMsearchManufFeatures(this);
            LUMSearchApplications = new List<LUMsearchApplication>();
            Regions = new List<Region>();
            UserProperties = new List<UserProperty>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Article"/> class.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="internalIdentifier">The internal identifier.</param>
        /// <param name="timeStamp">The time stamp.</param>
        public Article(int id, string internalIdentifier, DateTime timeStamp)
        {
            GeometryCombiOptionals = new List<GeometryCombiOptional>();
            ArticleInfoID = -1;
            Groups = new List<Group>();
            DesignCategories = new List<DesignCategory>();
            GeometryOptionals = new List<GeometryOptional>();
            Geometries = new List<Geometry>();
            GeometryCombis = new List<GeometryCombi>();
            Manufacturer = string.Empty;
            NodeType = (int)NodeTypes.Article;
            m_ID = id;
            this.InternalIdentifier = internalIdentifier;
            // Only this overload takes the stamps from the caller, and it sets TimeStamp and
            // LastModified to the same value; the other overloads use UtcNow.
            TimeStamp = timeStamp;
            LastModified = timeStamp;
            LUMSearchManufFeatures = new LUMsearchManufFeatures.LUMsearchManufFeatures(this);
            LUMSearchApplications = new List<LUMsearchApplication>();
            Regions = new List<Region>();
            UserProperties = new List<UserProperty>();
        }


        #endregion Constructors

        public void SortChildItemsBySortNo()
        {
            // Files is sorted without a null check, while the other lists tolerate null.
            Files.Sort(BasicObjectSortNoComparer.Instance);
            DesignCategories?.Sort(BasicObjectSortNoComparer.Instance);
            Groups?.Sort(BasicObjectSortNoComparer.Instance);
            Regions?.Sort(BasicObjectSortNoComparer.Instance);
            SortList(Geometries);
            SortList(GeometryOptionals);
            SortList(GeometryCombis);
            SortList(GeometryCombiOptionals);
            LUMSearchApplications?.Sort(BasicObjectSortNoComparer.Instance);
            // Mountings are sorted with their default comparer, not by the SortNo comparer used
            // elsewhere.
            MountingOptionalsNode?.Mountings?.Sort();
            LUMSearchApplications?.Sort(BasicObjectSortNoComparer.Instance);
        }

        private void SortList(List<GeometryCombi> geometryCombis)
        {
            if (geometryCombis == null)
                return;
            // Each combi sorts its own files, then recurses into its nested geometries, optionals,
            // combis and combi-optionals, so the whole tree below is ordered.
            geometryCombis.Sort(BasicObjectSortNoComparer.Instance);
            foreach (var geometryCombi in geometryCombis)
            {
                geometryCombi.Files?.Sort(BasicObjectSortNoComparer.Instance);
                SortList(geometryCombi.Geometries);
                SortList(geometryCombi.GeometryOptionals);
                SortList(geometryCombi.GeometryCombis);
                SortList(geometryCombi.GeometryCombiOptionals);
            }
        }

        private void SortList(List<GeometryOptional> geometryOptionals)
        {
            if (geometryOptionals == null)
                return;
            // An optional sorts its files and its geometries, which in turn recurse into module
            // children.
            geometryOptionals.Sort(BasicObjectSortNoComparer.Instance);
            foreach (var geometryOptional in geometryOptionals)
            {
                geometryOptional.Files?.Sort(BasicObjectSortNoComparer.Instance);
                SortList(geometryOptional.Geometries);
            }
        }

        private void SortList(List<GeometryCombiOptional> geometryCombiOptionals)
        {
            if (geometryCombiOptionals == null)
                return;
            // Combi-optionals hold no files of their own here and only pass sorting on to their
            // combis.
            geometryCombiOptionals.Sort(BasicObjectSortNoComparer.Instance);
            foreach (var geometryCombiOptional in geometryCombiOptionals)
            {
                SortList(geometryCombiOptional.GeometryCombis);
            }
        }

        private void SortList(List<Geometry> geometries)
        {
            if (geometries == null)
                return;
            // Lamp geometries also sort their groups, and modules recurse into their child
            // geometries; the two type checks are independent.
            geometries.Sort(BasicObjectSortNoComparer.Instance);
            foreach (var geometry in geometries)
            {
                geometry.Files?.Sort(BasicObjectSortNoComparer.Instance);
                if (geometry is LampGeometry lampGeometry)
                {
                    lampGeometry.Groups?.Sort(BasicObjectSortNoComparer.Instance);
                }
                if (geometry is Module module)
                {
                    SortList(module.Geometries);
                }
            }
        }

        // REGION: Finalizer to remove the Lazy Entry for the ULD Data to allow the Garbage Collector to free that memoey.
        ~Article()
        {
            Action entry;
            // TryRemove on the concurrent dictionary does nothing when no callback was registered
            // under this ID, so finalizing an article without ULD data has no effect.
            ULDAccessories.LazyULDAccessories.CallBacks.TryRemove(ID, out entry);
        }
    }
}
