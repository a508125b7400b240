/*
 * A lamp node built on Geometry, with the base type set to BaseGeometry and the subtype to Lamp at
 * construction. Its photometry file is found by scanning Files for the PhotometryFile subtype. Its
 * GUID, EAN, name, number, description and colour are read and written through the base class's
 * dial-defined info and LDI helpers.
 */
using System;
using System.Collections.Generic;
using StructureEnums;

namespace Structure
{
    /// <summary>
    /// A lamp node: its technical values (LampData, a LampData table row), maintenance factors,
    /// lamp type, groups and files; names and codes live in its LDIs and infos.
    /// </summary>
    [Serializable]
    public class LampGeometry : Geometry
    {
        public LampGeometry()
        {
            NodeType = (int)NodeTypes.BaseGeometry;
            NodeSubType = (int)NodeSubTypes.Lamp;
        }

        public LampDataObj LampData { get; set; }

        public List<LampMF> LampMFs { get; set; } = new List<LampMF>();

        /// <summary>
        /// Node id of the lamp type; -1 means none.
        /// </summary>
        public int LampTypeID { get; set; } = -1;

        public List<Group> Groups { get; set; } = new List<Group>();

        /// <summary>
        /// The first file of subtype PhotometryFile; setting replaces it, or adds the file.
        /// </summary>
        public File PhotometryFile
        {
            get
            {
                foreach (File file in Files)
                {
                    // Null entries are skipped; the setter below can leave a null in Files by
                    // assigning null over an existing photometry file.
                    if (file != null && file.NodeSubType == (int)NodeSubTypes.PhotometryFile)
                    {
                        return file;
                    }
                }

                return null;
            }

            set
            {
                // Replaces the first photometry file in its own slot, so the order of Files is
                // kept. For example, [image, A] set to B gives [image, B]. B's subtype is not
                // changed here.
                for (int i = 0; i < Files.Count; i++)
                {
                    if (Files[i] != null && Files[i].NodeSubType == (int)NodeSubTypes.PhotometryFile)
                    {
                        Files[i] = value;
                        return;
                    }
                }

                // With no photometry file present, a null value changes nothing. Otherwise the
                // subtype is forced to PhotometryFile so that the getter finds the added file.
                if (value != null)
                {
                    value.NodeSubType = (int)NodeSubTypes.PhotometryFile;
                    Files.Add(value);
                }
            }
        }

        public string UpdateGUID
        {
            get => GetDialDefinedInfoValue(InfoTypes.UpdateGUID, string.Empty);
            // Only code in this assembly can set it.
            internal set => SetDialDefinedInfoValue(InfoTypes.UpdateGUID, value);
        }

        public string EanGtin
        {
            get => GetDialDefinedInfoValue(InfoTypes.Ean, string.Empty);
            set => SetDialDefinedInfoValue(InfoTypes.Ean, value);
        }

        public LanguageDependentInformation Name => GetDialDefinedLDI(LanguageDependentInfoTypes.Name);

        public LanguageDependentInformation Description => GetDialDefinedLDI(LanguageDependentInfoTypes.Description);

        public string GetName(int langID = 0)
        {
            return GetDialDefinedLDIString(LanguageDependentInfoTypes.Name, langID);
        }

        public string GetNumber(int langID)
        {
            return GetDialDefinedLDIString(LanguageDependentInfoTypes.ProductionItemNumber, langID);
        }

        public string GetDescription(int langID)
        {
            return GetDialDefinedLDIString(LanguageDependentInfoTypes.Description, langID);
        }

        public string GetLampColor(int langID)
        {
            return GetDialDefinedLDIString(LanguageDependentInfoTypes.LampColor, langID);
        }
    }
}
