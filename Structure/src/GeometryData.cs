/*
 * Serializable holder for a geometry's database ID, type, 2D and 3D shape codes, sizes, colour and
 * two flags, with no checks on any value. Geometry reads from a shared default instance of this
 * class while its own is null. The field initializers here are therefore also the values Geometry
 * reports before anything is set.
 */
using System;
namespace Structure
{
    [Serializable()]
    public class GeometryData
    {
        /// <summary>
        /// Default colour and the other initial values are what Geometry.Color and its sibling
        /// properties return until written.
        /// </summary>
        private int m_Color = 12632256;
        private int m_ID = -1;
        private int m_GeometryTypeID = 0;
        private bool m_IncludedInMeasurement = true;
        private bool m_Rotatable = false;
        private int m_Shape2D = 0;
        private int m_Shape3D = 0;
        /// <summary>
        /// Sizes are not range-checked here. Only Geometry's setters drop negative values, so
        /// writing to this object directly can store them.
        /// </summary>
        private double m_SizeX = 0.0;
        private double m_SizeY = 0.0;
        private double m_SizeZ = 0.0;

        public int GeometryTypeID
        {
            get { return m_GeometryTypeID; }
            set { m_GeometryTypeID = value; }
        }

        /// <summary>
        /// Get the internal ID property of this object, created and managed by the database. 
        /// This ID is used to identify and reference this object within the database.
        /// </summary>
        /// <returns>ID</returns>
        public int ID
        {
            get { return m_ID; }
            set { m_ID = value; }
        }

        public int Shape2D
        {
            get { return m_Shape2D; }
            set { m_Shape2D = value; }
        }

        public int Shape3D
        {
            get { return m_Shape3D; }
            set { m_Shape3D = value; }
        }

        public double SizeX
        {
            get { return m_SizeX; }
            set { m_SizeX = value; }
        }

        public double SizeY
        {
            get { return m_SizeY; }
            set { m_SizeY = value; }
        }

        public double SizeZ
        {
            get { return m_SizeZ; }
            set { m_SizeZ = value; }
        }

        public int Color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public bool IncludedInMeasurement
        {
            get { return m_IncludedInMeasurement; }
            set { m_IncludedInMeasurement = value; }
        }

        public bool Rotatable
        {
            get { return m_Rotatable; }
            set { m_Rotatable = value; }
        }
    }
}
