/*
 * Holds one modification setting as plain fields: an angle range with step, a default and a basic
 * angle, a displacement range with a current displacement, and an integer axis. Geometry and
 * GeometryCombi each carry three of these, as ModX, ModY and ModZ. No property validates its value
 * or relates it to the others, so nothing here keeps MinAngle below MaxAngle or Displacement
 * within its limits. All fields start at zero.
 */
using StructureEnums;

namespace Structure
{
    /// <summary>
    /// Modifikation der Geometrie in eine Freiheitsgrade
    /// </summary>
    [System.Serializable()]
    public class GeometryModification : BasicObject
    {

        #region private Variablen

        /// <summary>
        /// The class declares no constructor and does not set NodeType, unlike the other node
        /// classes, so it keeps whatever BasicObject assigns.
        /// </summary>
        private double m_MinAngle;
        private double m_MaxAngle;
        private double m_Step;
        private double m_DefaultAngle;
        private double m_BasicAngle;

        private double m_MinDisplacement;
        private double m_MaxDisplacement;
        private double m_Displacement;

        private int m_Axis;
        #endregion

        #region Properties

        public int Axis
        {
            get { return m_Axis; }
            set { m_Axis = value; }
        }


        public double MinAngle
        {
            get { return m_MinAngle; }
            set { m_MinAngle = value; }
        }

        public double MaxAngle
        {
            get { return m_MaxAngle; }
            set { m_MaxAngle = value; }
        }

        public double Step
        {
            get
            {
                return m_Step;
            }
            set
            {
                m_Step = value;
            }
        }

        public double DefaultAngle
        {
            get { return m_DefaultAngle; }
            set { m_DefaultAngle = value; }
        }

        public double BasicAngle
        {
            get { return m_BasicAngle; }
            set { m_BasicAngle = value; }
        }

        public double MinDisplacement
        {
            get
            {
                return m_MinDisplacement;
            }
            set
            {
                m_MinDisplacement = value;
            }
        }

        public double MaxDisplacement
        {
            get
            {
                return m_MaxDisplacement;
            }
            set
            {
                m_MaxDisplacement = value;
            }
        }

        public double Displacement
        {
            get
            {
                return m_Displacement;
            }
            set
            {
                m_Displacement = value;
            }
        }
        #endregion
    }

}
