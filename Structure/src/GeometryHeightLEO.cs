using System;

namespace Structure
{
    /// <summary>
    /// Height of all luminaire sources and which rotation angle. 
    /// </summary>
    [Serializable()]
    public class GeometryHeightLEO
    {
        #region private Variablen

        /// <summary>
        /// Heights per C-plane, named by angle 0, 90, 180 and 270; no unit or range is enforced
        /// here.
        /// </summary>
        private double m_HeightC0;
        private double m_HeightC180;
        private double m_HeightC270;
        private double m_HeightC90;
        /// <summary>
        /// -1 until the database assigns an ID.
        /// </summary>
        private int m_ID = -1;

        #endregion private Variablen

        #region Konstruktoren

        public GeometryHeightLEO() { }
        #endregion Konstruktoren

        #region Properties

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

        public double HeightC0
        {
            get
            {
                return m_HeightC0;
            }
            set
            {
                m_HeightC0 = value;
            }
        }

        

        public double HeightC90
        {
            get
            {
                return m_HeightC90;
            }
            set
            {
                m_HeightC90 = value;
            }
        }

        

        public double HeightC180
        {
            get
            {
                return m_HeightC180;
            }
            set
            {
                m_HeightC180 = value;
            }
        }

        

        public double HeightC270
        {
            get
            {
                return m_HeightC270;
            }
            set
            {
                m_HeightC270 = value;
            }
        }

        
        #endregion Properties
    }

}
