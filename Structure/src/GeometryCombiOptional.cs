/*
 * Wraps a list of alternative GeometryCombi objects as a node of its own, typed
 * GeometryCombiOptional by the constructor. The list starts empty, and the property returns and
 * replaces the live instance, so a caller's changes to it show up in this node directly.
 */
using System.Collections.Generic;
using StructureEnums;

namespace Structure
{
    /// <summary>
    /// GeometryCombi Optinoals
    /// </summary>
    [System.Serializable()]
    public class GeometryCombiOptional : BasicFilesObject
    {

        #region private Variablen

        private List<GeometryCombi>  m_OptionalGeometryCombis = new List<GeometryCombi>();
        #endregion

        #region Konstruktoren
        public GeometryCombiOptional()
            : base()
        {
            NodeType = (int)BasicObjectType.GeometryCombiOptional;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Zur Abfrage der optionalen Geometriekombinationen.
        /// </summary>
        public List<GeometryCombi> GeometryCombis
        {
            get
            { 
                return m_OptionalGeometryCombis;
            }
            set
            {
                m_OptionalGeometryCombis = value;
            }
        }
        #endregion
    }

}
