/*
 * Holds a list of alternative Geometry objects as a node of its own, with NodeType set to
 * GeometryOptional. The property returns and replaces the live list, which starts empty.
 */
using System.Collections.Generic;
using StructureEnums;

namespace Structure
{
    /// <summary>
    /// GeometryOptional Klasse die Alternative Geometrien erzeugt.
    /// </summary>
    [System.Serializable()]
    public class GeometryOptional : BasicFilesObject
    {

        #region private Variablen

        private List<Geometry> m_OptionalGeometries = new List<Geometry>();
        #endregion

        #region Konstruktoren
        public GeometryOptional()
            : base()
        {
            NodeType = (int)BasicObjectType.GeometryOptional;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Zur Prüfung der optionalen Geometrien
        /// </summary>
        public List<Geometry> Geometries
        {
            // A null assignment is accepted as it is.
            get { return m_OptionalGeometries; }
            set { m_OptionalGeometries = value; }
        }
        #endregion
    }
}
