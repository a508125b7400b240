/*
 * Describes a mounting type by id, mounting height and default distance. It can check the values
 * and turn all three into a hash string through MD5Hash.ComputeHash.
 */
using System;

namespace Structure {
    [Serializable()]
    public class MountingType : BasicObject {
        double m_DefaultDistance;

        double m_MountingHeight;

        int m_MountingTypeID;

        /// <summary>
        /// Only this constructor sets NodeType to 9; the two overloads below leave it at whatever
        /// BasicObject gives it.
        /// </summary>
        public MountingType() {
            NodeType = 9;
        }

        public MountingType(int mountingTypeID) {
            m_MountingTypeID = mountingTypeID;
        }

        public MountingType(int mountingTypeID, double defaultDistance, double mountingHeight) {
            m_MountingTypeID = mountingTypeID;
            m_MountingHeight = mountingHeight;
            m_DefaultDistance = defaultDistance;
        }

        public int MountingTypeID {
            get => m_MountingTypeID;
            set => m_MountingTypeID = value;
        }

        public double DefaultDistance {
            get => m_DefaultDistance;
            set => m_DefaultDistance = value;
        }

        public double MountingHeight {
            get => m_MountingHeight;
            set => m_MountingHeight = value;
        }

        /// <summary>
        /// Id 0 and height 0 pass, while a negative height or id fails. A NaN height fails because
        /// NaN &gt;= 0 is false. The default distance is not checked.
        /// </summary>
        public bool Check() {
            return m_MountingHeight >= 0 && !(m_MountingTypeID < 0);
        }

        /// <summary>
        /// The int id, the distance text and the height are joined by string concatenation before
        /// hashing. For example, id 3, distance 2.5 and height 10 give "32.510", with the decimal
        /// separator taken from the current culture.
        /// </summary>
        public string CreateHash() {
            return Dial.Security.Cryptography.MD5Hash.ComputeHash(m_MountingTypeID + m_DefaultDistance.ToString() + m_MountingHeight);
        }
    }
}
