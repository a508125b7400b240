/*
 * Holds one mounting's settings (two type codes, height, default distance, an info id and a flag)
 * as a serializable BasicObject, and orders mountings by the SortNo they inherit.
 */
using System;

namespace Structure {
    [Serializable()]
    public class Mounting : BasicObject, IComparable<Mounting> {

        double m_DefaultDistance;

        /// <summary>
        /// Starts at 1, unlike the other numeric fields, which start at 0.
        /// </summary>
        int m_DialDefined = 1;

        int m_DialuxMountingType;

        double m_MountingHeight;

        /// <summary>
        /// Starts at -1, a value no non-negative id takes, until a caller assigns one.
        /// </summary>
        int m_MountingInfoID = -1;
        int m_MountingType;

        public int DialDefined {
            get => m_DialDefined;
            set => m_DialDefined = value;
        }

        public int MountingInfoID {
            get => m_MountingInfoID;
            set => m_MountingInfoID = value;
        }


        public int MountingType {
            get => m_MountingType;
            set => m_MountingType = value;
        }

        public double MountingHeight {
            get => m_MountingHeight;
            set => m_MountingHeight = value;
        }

        public double DefaultDistance {
            get => m_DefaultDistance;
            set => m_DefaultDistance = value;
        }

        public int DialuxMountingType {
            get => m_DialuxMountingType;
            set => m_DialuxMountingType = value;
        }

        #region IComparable<Mounting> Members

        /// <summary>
        /// List&lt;Mounting&gt;.Sort uses this to order by SortNo ascending; a null other throws
        /// NullReferenceException because other.SortNo is read directly.
        /// </summary>
        public int CompareTo(Mounting other) {
            return SortNo.CompareTo(other.SortNo);
        }

        #endregion
    }
}
