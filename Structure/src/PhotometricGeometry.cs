/*
 * Models a photometric geometry node whose settings live in three places: entries in the base
 * class's information lists, a PhotometryData object and a GeometryHeightLEO object, plus a list
 * of PhotometryMF records. Socket and power range are entries picked out by an information type ID
 * together with DialDefined equal to 1, so setting one replaces every entry with that key. The
 * override flags, LDC rotation and LeoID go through the base class's dial-defined value helpers.
 * The LDC is the first entry of Files with NodeSubType 3, while photometry and height properties
 * forward to their backing objects, whose setters rebuild that object when it has been set to
 * null.
 */
namespace Structure
{
    using Structure.IO.FileEntities.Base;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using StructureEnums;

    [Serializable]
    public class PhotometricGeometry : Geometry
    {
        /// <summary>
        /// Backing object for the photometry properties below; the constructor creates it, and
        /// TestAndCreatePhotoData creates it again if PhotoData has been set to null.
        /// </summary>
        private PhotometryData m_PhotoData;
        /// <summary>
        /// Backing object for HeightC0 to HeightC270; it is recreated on demand by
        /// TestAndCreateCHeightsData in the same way.
        /// </summary>
        private GeometryHeightLEO m_CHeights;
        /// <summary>
        /// Starts as an empty list; the PhotometryMFs setter replaces it wholesale and accepts any
        /// list, including null.
        /// </summary>
        private List<PhotometryMF> m_PhotometryMFs = new List<PhotometryMF>();

        /// <summary>
        /// Both backing objects are created here so the forwarding getters work on a freshly built
        /// instance.
        /// </summary>
        public PhotometricGeometry()
        {
            NodeType = 1;
            NodeSubType = 3;

            m_PhotoData = new PhotometryData();
            m_CHeights = new GeometryHeightLEO();
        }

        /// <summary>
        /// Returns the first language-dependent entry with type 0 and DialDefined 1, or null; it is
        /// read-only, and per-language names are written through SetName.
        /// </summary>
        public LanguageDependentInformation Name
        {
            get
            {
                foreach (LanguageDependentInformation info in this.m_LangDepInfos)
                {
                    if ((info.InformationTypeID == 0) && (info.DialDefined == 1))
                    {
                        return info;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// The getter returns the first entry with type 55 and DialDefined 1, or null when there is
        /// none.
        /// </summary>
        public Information Socket
        {
            get
            {
                foreach (Information info in this.m_Infos)
                {
                    if ((info.InformationTypeID == 55) && (info.DialDefined == 1))
                    {
                        return info;
                    }
                }

                return null;
            }

            set
            {
                // Null is ignored, so this setter cannot clear an existing socket entry.
                if (value == null)
                {
                    return;
                }

                // Walking from the end lets RemoveAt run without skipping the element that slides
                // into the freed slot, and every matching entry is removed, not just the first.
                for (int i = this.m_Infos.Count - 1; i >= 0; i--)
                {
                    Information info = this.m_Infos[i];
                    if ((info.InformationTypeID == 55) && (info.DialDefined == 1))
                    {
                        this.m_Infos.RemoveAt(i);
                    }
                }

                // The value is appended as given; the getter finds it again only if its own type
                // is 55 and DialDefined is 1, which SetSocket guarantees.
                m_Infos.Add(value);
            }
        }

        public Information PowerRange
        {
            get
            {
                foreach (Information info in this.m_Infos)
                {
                    if ((info.InformationTypeID == 56) && (info.DialDefined == 1))
                    {
                        return info;
                    }
                }

                return null;
            }

            // Same replace-all-then-append logic as Socket, keyed on type 56; null is ignored here
            // too.
            set
            {
                if (value == null)
                {
                    return;
                }

                for (int i = this.m_Infos.Count - 1; i >= 0; i--)
                {
                    Information info = this.m_Infos[i];
                    if ((info.InformationTypeID == 56) && (info.DialDefined == 1))
                    {
                        this.m_Infos.RemoveAt(i);
                    }
                }

                m_Infos.Add(value);
            }
        }

        [Obsolete("Please use the OverrideModelGeometryEnum")]
        public bool OverrideModelGeometry
        {
            // Reads true only when the stored value is exactly 1.0; a missing value falls back to
            // the default 0 and reads false.
            get { return base.GetDialDefinedInfoValue(InfoTypes.OverridePhotometricGeometry, 0) == 1.0; }

            set
            {
                base.SetDialDefinedInfoValue(InfoTypes.OverridePhotometricGeometry, (value == true) ? 1.0 : 0);
            }
        }

        public OverrideModelGeometryEnum OverrideModelGeometryEnum
        {
            // The stored double is cast to int before the enum cast, so a fractional value is
            // truncated, for example 2.7 becomes 2.
            get { return (OverrideModelGeometryEnum)(int)base.GetDialDefinedInfoValue(InfoTypes.OverridePhotometricGeometryEnum, 0); }

            set
            {
                base.SetDialDefinedInfoValue(InfoTypes.OverridePhotometricGeometryEnum, (int)value);
            }
        }

        public double LDCRotation
        {
            get { return base.GetDialDefinedInfoValue(InfoTypes.LDCRotation, 0); }

            set
            {
                base.SetDialDefinedInfoValue(InfoTypes.LDCRotation, value);
            }
        }

        /// <summary>
        /// The getter returns the first Files entry with NodeSubType 3, or null when there is none.
        /// </summary>
        public File LDC
        {
            get { return this.Files.FirstOrDefault(f => f.NodeSubType == 3); }

            set
            {
                bool ldcExists = false;

                // Only the first subtype-3 entry is replaced or removed, because the loop breaks
                // right after handling it.
                for (int r = 0; r < this.Files.Count; r++)
                {
                    if (this.Files[r].NodeSubType == 3)
                    {
                        ldcExists = true;
                        // Replacing an existing LDC with null removes it from Files.
                        if (value == null)
                        {
                            this.Files.RemoveAt(r);
                            break;
                        }

                        // The replacement is forced to subtype 3 so the getter can find it again.
                        value.NodeSubType = 3;
                        this.Files[r] = value;
                        break;
                    }
                }

                if (ldcExists)
                {
                    return;
                }

                // When no LDC exists, assigning null leaves Files unchanged.
                if (value == null)
                {
                    return;
                }

                // A new LDC is stamped with subtype 3 and appended. For example, with Files
                // holding entries of subtype 1 and 3, assigning X puts X at the second index,
                // while assigning null removes that entry.
                value.NodeSubType = 3;
                this.Files.Add(value);
            }
        }

        public string GetName(int langID)
        {
            return base.GetDialDefinedLDIString(LanguageDependentInfoTypes.Name, langID);
        }

        public void SetName(int langID, string name)
        {
            base.SetDialDefinedLDIString(LanguageDependentInfoTypes.Name, langID, name);
        }

        /// <summary>
        /// Null, empty or whitespace input is ignored; otherwise an entry is built with exactly the
        /// key the Socket getter looks for.
        /// </summary>
        public void SetSocket(string socket)
        {
            if (string.IsNullOrWhiteSpace(socket))
            {
                return;
            }

            this.Socket = new Information(socket) { DialDefined = 1, InformationTypeID = 55 };
        }

        /// <summary>
        /// Same pattern as SetSocket, using the key that PowerRange reads.
        /// </summary>
        public void SetPowerRange(string powerRange)
        {
            if (string.IsNullOrWhiteSpace(powerRange))
            {
                return;
            }

            this.PowerRange = new Information(powerRange) { DialDefined = 1, InformationTypeID = 56 };
        }

        /// <summary>
        /// Only the height setters call this; the height getters read m_CHeights directly.
        /// </summary>
        private void TestAndCreateCHeightsData()
        {
            if (m_CHeights == null)
            {
                m_CHeights = new GeometryHeightLEO();
            }
        }

        private void TestAndCreatePhotoData()
        {
            if (m_PhotoData == null)
            {
                m_PhotoData = new PhotometryData();
            }
        }

        public PhotometryData PhotoData
        {
            get
            {
                return m_PhotoData;
            }
            set
            {
                m_PhotoData = value;
            }
        }

        public GeometryHeightLEO CHeights
        {
            get
            {
                return m_CHeights;
            }
            set
            {
                m_CHeights = value;
            }
        }

        /// <summary>
        /// The getter reads the backing object directly, while the setter first makes sure it
        /// exists, so a null PhotoData is replaced by a fresh object before the value is stored.
        /// The properties down to LampUpdateFlag follow the same pattern.
        /// </summary>
        public double FluxCorrectionFactor
        {
            get { return m_PhotoData.FluxCorrectionFactor; }

            set
            {
                this.TestAndCreatePhotoData();
                m_PhotoData.FluxCorrectionFactor = value;
            }
        }

        public int LDTInsertionSide
        {
            get { return m_PhotoData.LDTInsertionSide; }

            set
            {
                this.TestAndCreatePhotoData();
                m_PhotoData.LDTInsertionSide = value;
            }
        }

        public int LumDistType
        {
            get { return m_PhotoData.LumDistType; }

            set
            {
                this.TestAndCreatePhotoData();
                m_PhotoData.LumDistType = value;
            }
        }

        public double DimValue
        {
            get { return m_PhotoData.DimValue; }

            set
            {
                this.TestAndCreatePhotoData();
                m_PhotoData.DimValue = value;
            }
        }

        public bool Emergency
        {
            get { return m_PhotoData.Emergency; }

            set
            {
                this.TestAndCreatePhotoData();
                m_PhotoData.Emergency = value;
            }
        }

        public int CIELightEmittingObjTypeID
        {
            get { return m_PhotoData.CIELightEmittingObjTypeID; }

            set
            {
                this.TestAndCreatePhotoData();
                m_PhotoData.CIELightEmittingObjTypeID = value;
            }
        }

        public double ParasiticPower
        {
            get { return m_PhotoData.ParasiticPower; }

            set
            {
                this.TestAndCreatePhotoData();
                m_PhotoData.ParasiticPower = value;
            }
        }

        public bool LampCanOverridePhotometry
        {
            get { return m_PhotoData.LampCanOverridePhotometry; }

            set
            {
                this.TestAndCreatePhotoData();
                m_PhotoData.LampCanOverridePhotometry = value;
            }
        }

        public int LampUpdateFlag
        {
            get { return m_PhotoData.LampUpdateFlag; }

            set
            {
                this.TestAndCreatePhotoData();
                m_PhotoData.LampUpdateFlag = value;
            }
        }

        /// <summary>
        /// The list is handed out by reference, so callers add or remove factor sets on it
        /// directly.
        /// </summary>
        public List<PhotometryMF> PhotometryMFs
        {
            get { return m_PhotometryMFs; }

            set
            {
                m_PhotometryMFs = value;
            }
        }

        public int LeoID
        {
            // The stored double is truncated to an int.
            get { return (int)base.GetDialDefinedInfoValue(InfoTypes.LEOID, 0); }

            set
            {
                base.SetDialDefinedInfoValue(InfoTypes.LEOID, value);
            }
        }

        /// <summary>
        /// The four heights forward to m_CHeights the same way the photometry properties forward to
        /// m_PhotoData.
        /// </summary>
        public double HeightC0
        {
            get
            {
                return m_CHeights.HeightC0;
            }
            set
            {
                this.TestAndCreateCHeightsData();
                m_CHeights.HeightC0 = value;
            }
        }

        public double HeightC90
        {
            get
            {
                return m_CHeights.HeightC90;
            }
            set
            {
                this.TestAndCreateCHeightsData();
                m_CHeights.HeightC90 = value;
            }
        }

        public double HeightC180
        {
            get
            {
                return m_CHeights.HeightC180;
            }
            set
            {
                this.TestAndCreateCHeightsData();
                m_CHeights.HeightC180 = value;
            }
        }

        public double HeightC270
        {
            get
            {
                return m_CHeights.HeightC270;
            }
            set
            {
                this.TestAndCreateCHeightsData();
                m_CHeights.HeightC270 = value;
            }
        }
    }
}
