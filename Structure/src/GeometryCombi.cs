/*
 * Combines geometries into one node. It holds member Geometry objects, nested GeometryCombi
 * children, optional alternatives as GeometryOptional and GeometryCombiOptional groups, mounting
 * types and three per-axis modifications. The list properties hand out and replace the live List
 * instances, so callers edit the combination directly. Clone produces an independent deep copy by
 * serializing the whole object graph reachable from this instance and deserializing it again.
 */
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using StructureEnums;

namespace Structure
{
    /// <summary>
    /// GeometryCombi bestehend aus einer Id, einem Eltern-GeometryCombi
    /// , verweis auf Optionale GeometryCobis, ... , geordnet nach Geometrietyp, verweisen auf 
    /// Geometrien, optional ModX, ModY, ModZ.
    /// </summary>
    [System.Serializable()]
    public class GeometryCombi : BasicFilesObject, System.ICloneable
    {

        #region private Variablen

        /// <summary>
        /// The lists start empty and non-null, but the setters accept any reference, including
        /// null. After a list is replaced, a caller still holding the old list no longer affects
        /// this object.
        /// </summary>
        private List<GeometryOptional> m_GeometryOptionals = new List<GeometryOptional>();
        private List<Geometry> m_Geometries = new List<Geometry>();
        private List<GeometryCombiOptional> m_GeometryCombiOptinals = new List<GeometryCombiOptional>();
        private List<GeometryCombi> m_GeometryCombis = new List<GeometryCombi>();
        private List<MountingType> m_MountingTypes = new List<MountingType>();

        private GeometryModification m_ModX;
        private GeometryModification m_ModY;
        private GeometryModification m_ModZ;
        #endregion

        #region Methoden

        /// <summary>
        /// The attribute makes each caller report the SYSLIB0011 diagnostic. The copy covers
        /// everything reachable through serializable fields, including nested combinations and
        /// geometries, so every type in that graph needs the Serializable attribute. The result is
        /// typed object and must be cast back to GeometryCombi.
        /// </summary>
        [System.Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called", DiagnosticId = "SYSLIB0011", UrlFormat = "https://aka.ms/dotnet-warnings/SYSLIB0011")]
        public object Clone()
        {
            #region Deep copy
            object clonedObject;

            using (MemoryStream stream = new MemoryStream())
            {
                BinaryFormatter binaryFormatter = new BinaryFormatter();
                binaryFormatter.Serialize(stream, this);
                // Rewinding is required because Serialize leaves the position at the end of the
                // stream. Without it, Deserialize would start reading past the written data.
                stream.Position = 0L;
                clonedObject = binaryFormatter.Deserialize(stream);
                stream.Close();
            }
            return clonedObject;
            #endregion
        }
        #endregion

        #region Properties


        /// <summary>
        /// Eigenschaft zum Holen/Setzen der optionalen GeometryCombies
        /// </summary>
        public List<GeometryCombiOptional> GeometryCombiOptionals
        {
            get
            {
                return m_GeometryCombiOptinals;
            }
            set
            {
                m_GeometryCombiOptinals = value;
            }
        }

        /// <summary>
        /// Eigenschaft zum Holen/Setzen der Geometrieoptionalen, nach Geometrietyp geordnet. 
        /// </summary>
        public List<GeometryOptional> GeometryOptionals
        {
            get
            {
                return m_GeometryOptionals;
            }
            set
            {
                m_GeometryOptionals = value;
            }
        }

        /// <summary>
        /// Same per-axis pattern as on Geometry: each value is null until assigned.
        /// </summary>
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

        /// <summary>
        /// Liste der Geometrien dieser Kombination 
        /// </summary>
        public List<Geometry> Geometries
        {
            get
            {
                return m_Geometries;
            }
            set
            {
                m_Geometries = value;
            }
        }

        /// <summary>
        /// Liste der Geometriekombinatinen dieser Kombination
        /// </summary>
        public List<GeometryCombi> GeometryCombis
        {
            get
            {
                return m_GeometryCombis;
            }
            set
            {
                m_GeometryCombis = value;
            }
        }

        /// <summary>
        /// Liste der Befestigungsarten dieser Kombination
        /// </summary>
        public List<MountingType> MountingTypes
        {
            get
            {
                return m_MountingTypes;
            }
            set
            {
                m_MountingTypes = value;
            }
        }
        #endregion Properties

        #region Konstruktoren

        /// <summary>
        /// Marks the node type as GeometryCombi. The id overload chains here first.
        /// </summary>
        public GeometryCombi()
            : base()
        {
            NodeType = (int)BasicObjectType.GeometryCombi;
        }

        public GeometryCombi(int id)
            : this()
        {
            // Writes the inherited ID field directly, not through a property.
            m_ID = id;
        }

        #endregion Konstruktoren
    }

}
