/*
 * Describes a geometry item: its 3D model file kept in the inherited Files list, its dimension and
 * display values stored in a GeometryData created on demand, three per-axis GeometryModification
 * settings, a spectrum reference and an optional parent. Reading the GeometryData-backed
 * properties never creates the data object. While m_GeoData is null they return the defaults of
 * one static GeometryData shared by all instances. The first write through any of those setters
 * creates m_GeoData, and later reads and writes go to it. Part name and rotation order are kept as
 * dial-defined info values through inherited helpers.
 */
using System;
using StructureEnums;

namespace Structure
{
    /// <summary>
    /// Geometry bestehend aus Id, Verweis auf 3D-File, Eigenschaften
    /// </summary>
    [Serializable()]
    public class Geometry : BasicFilesObject
    {

        #region private Variablen

        /// <summary>
        /// Per-axis modification settings held as plain references. They have no fallback and stay
        /// null until assigned.
        /// </summary>
        private GeometryModification     m_ModX;
        private GeometryModification     m_ModY;
        private GeometryModification     m_ModZ;
        private Spectrum                 m_SpectrumRef;
        /// <summary>
        /// The backed property getters treat null here as "use m_InitialGeoData". It stays null
        /// until GeoData is assigned or a backed setter calls TestAndCreateGeoData.
        /// </summary>
        private GeometryData             m_GeoData;
        private Geometry                 m_Parent;
        
        #endregion

        #region Methoden

        /// <summary>
        /// Gives each backed setter an object to write into. An existing object is kept, so values
        /// already set survive the next write.
        /// </summary>
        private void TestAndCreateGeoData()
        {
            if (m_GeoData == null)
                m_GeoData = new GeometryData();
        }

        #endregion

        #region Properties

        /// <summary>
        /// The model file is the first non-null entry in Files whose NodeSubType is M3DGeometry, or
        /// null when there is none. Setting it goes through SetM3DFile.
        /// </summary>
        public File M3D
        {
            get
            {
                // find m3d file
                foreach(File file in Files)
                {
                    if ((file != null) && (file.NodeSubType == (int)FilesSubType.M3DGeometry))
                        return file;
                }
                return null;
            }
            set
            {
                SetM3DFile(value);
            }
        }


        /// <summary>
        /// A non-null argument gets NodeSubType M3DGeometry and replaces the first matching entry
        /// at the same index. Null removes that entry. With no match, a non-null file is stamped
        /// and appended, and null changes nothing. Only the first match is handled, so any later
        /// M3DGeometry entries stay in the list.
        /// </summary>
        private void SetM3DFile(File m3DFile)
        {
            // location of m3d file
            int index;
            bool m3DFileFound;

            m3DFileFound = false;

            // find m3d file
            for(index = 0; index < Files.Count; index++)
            {
                if ((Files[index] != null) && (Files[index].NodeSubType == (int)FilesSubType.M3DGeometry))
                {
                    if (m3DFile != null)
                    {
                        // replace existing m3d file
                        m3DFile.NodeSubType = (int)FilesSubType.M3DGeometry;
                        Files[index] = m3DFile;
                        m3DFileFound = true;
                    }
                    else
                        // remove m3d file from list
                        Files.RemoveAt(index);
                    // Leaving the loop here also matters after RemoveAt, because continuing would
                    // walk over shifted indices.
                    break;
                }
            }
            // Reached when no entry carried the subtype. A null argument then has nothing to
            // remove.
            if (!m3DFileFound && m3DFile!=null)
            {
                m3DFile.NodeSubType = (int)FilesSubType.M3DGeometry;
                Files.Add(m3DFile);
            }
        }

        /// <summary>
        /// Get or set GeoData class object.
        /// </summary>
        public GeometryData GeoData
        {
            get
            {
                return m_GeoData;
            }
            set
            {
                // Assigning null drops the data object, so the getters return the shared defaults
                // again. Assigning an instance shares it by reference with the caller.
                m_GeoData = value;
            }
        }

        /// <summary>
        /// Returns always the GeometryData.ID, but never throws an exception if this class object is null. 
        /// If GeoData is null, the default values from the property m_InitialGeoData will be returned without any backward compatibility.
        /// Please use the member GeoData for new projects and for new Geometry objects.
        /// </summary>
        public int GeoDataID
        {
            // Example: on a fresh Geometry this returns -1, the GeometryData default, without
            // allocating anything. Setting it to 7 creates m_GeoData with all other fields at
            // their defaults and stores 7.
            get { return m_GeoData?.ID ?? m_InitialGeoData.ID; }
            set
            {
                TestAndCreateGeoData();
                m_GeoData.ID = value;
            }
        }

        public int GeometryTypeID
        {
            get { return m_GeoData?.GeometryTypeID ?? m_InitialGeoData.GeometryTypeID; }
            set
            {
                TestAndCreateGeoData();
                m_GeoData.GeometryTypeID = value;
            }
        }

        public int Shape2D
        {
            get { return m_GeoData?.Shape2D ?? m_InitialGeoData.Shape2D; }
            set
            {
                TestAndCreateGeoData();
                m_GeoData.Shape2D = value;
            }
        }

        public int Shape3D
        {
            get { return m_GeoData?.Shape3D ?? m_InitialGeoData.Shape3D; }
            set
            {
                TestAndCreateGeoData();
                m_GeoData.Shape3D = value;
            }
        }

        public double SizeX
        {
            get { return m_GeoData?.SizeX ?? m_InitialGeoData.SizeX; }
            set
            {
                // Negative values are ignored without error and leave the previous value, or the
                // shared default, in place. NaN also fails this test and is ignored. Example:
                // SizeX = 3 followed by SizeX = -2 leaves 3.
                if (value >= 0)
                {
                    TestAndCreateGeoData();
                    m_GeoData.SizeX = value;
                }
            }
        }

        public double SizeY
        {
            get { return m_GeoData?.SizeY ?? m_InitialGeoData.SizeY; }
            set
            {
                if (value >= 0)
                {
                    TestAndCreateGeoData();
                    m_GeoData.SizeY = value;
                }
            }
        }

        public double SizeZ
        {
            get { return m_GeoData?.SizeZ ?? m_InitialGeoData.SizeZ; }
            set
            {
                if (value >= 0)
                {
                    TestAndCreateGeoData();
                    m_GeoData.SizeZ = value;
                }
            }
        }

        public GeometryModification ModX
        {
            get { return m_ModX; }
            set { m_ModX = value; }
        }
    

        public GeometryModification ModY
        {
            get { return m_ModY; }
            set { m_ModY = value; }
        }
    

        public GeometryModification ModZ
        {
            get { return m_ModZ; }
            set { m_ModZ = value; }
        }

        public int Color
        {
            get { return m_GeoData?.Color ?? m_InitialGeoData.Color; }
            set
            {
                TestAndCreateGeoData();
                m_GeoData.Color = value;
            }
        }

        public Spectrum SpectrumRef
        {
            get { return m_SpectrumRef; }
            set { m_SpectrumRef = value; }
        }


        public string PartName
        {
            // Yields an empty string when no part info is stored.
            get { return GetDialDefinedInfoValue(InfoTypes.Part, string.Empty); }
            set { SetDialDefinedInfoValue(InfoTypes.Part, value); }
        }

        public int RotationOrder
        {
            // Read through the inherited dial-defined info store, with 4 as the default when
            // nothing is stored. The stored double is cast to int, so 2.7 becomes 2. Writes store
            // the int as a double.
            get { return (int)GetDialDefinedInfoValue(InfoTypes.RotationOrder, 4d); }
            set { SetDialDefinedInfoValue(InfoTypes.RotationOrder, (double)value); }
        }

        public Geometry Parent
        {
            get { return m_Parent; }
            set
            {
                // Null is always accepted and clears the link. Otherwise this object and the new
                // parent must both already have NodeSubType LuminaireCase, so NodeSubType has to
                // be set before Parent is assigned. Any other combination throws and leaves the
                // old parent unchanged.
                if ((value == null) || ((NodeSubType == (int)GeometrySubType.LuminaireCase) && (value.NodeSubType == (int)GeometrySubType.LuminaireCase)))
                    m_Parent = value;
                else
                    throw new System.InvalidOperationException("Both Geometry objects must have NodeSubType LuminaireCase!");
            }
        }

        public bool IncludedInMeasurement
        {
            get { return m_GeoData?.IncludedInMeasurement ?? m_InitialGeoData.IncludedInMeasurement; }
            set
            {
                TestAndCreateGeoData();
                m_GeoData.IncludedInMeasurement = value;
            }
        }

        public bool Rotatable
        {
            get { return m_GeoData?.Rotatable ?? m_InitialGeoData.Rotatable; }
            set
            {
                TestAndCreateGeoData();
                m_GeoData.Rotatable = value;
            }
        }

        #endregion Properties

        #region Konstruktoren

        /// <summary>
        /// Konstruktor
        /// </summary>
        public Geometry()
            : base()
        {
            NodeType = (int)BasicObjectType.Geometry;
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so NodeType is set before the ID.
        /// </summary>
        public Geometry(int id)
            : this()
        {
            ID = id;
        }

        #endregion Konstruktoren


        #region static members

        /// <summary>
        /// Shared source of default values for every Geometry whose m_GeoData is null. The shown
        /// code only reads it. Its values are those of a new GeometryData, for example ID -1 and
        /// IncludedInMeasurement true.
        /// </summary>
        private static readonly GeometryData m_InitialGeoData = new GeometryData();

        #endregion
    }

}
