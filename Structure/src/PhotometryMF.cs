/*
 * Holds one set of maintenance factors, an interval plus values for very clean, clean, normal and
 * dirty conditions, under an ID, and can reduce the set to an MD5 hash string.
 */
namespace Structure
{
    using Dial.Security.Cryptography;
    using System;

    [Serializable]
    public class PhotometryMF
    {
        /// <summary>
        /// Stays -1 unless set through the int constructor or the ID property.
        /// </summary>
        private int m_ID = -1;
        private double m_MaintenanceInterval;
        private double m_MFVeryClean;
        private double m_MFClean;
        private double m_MFNormal;
        private double m_MFDirty;

        public PhotometryMF()
        {
        }

        public PhotometryMF(int id)
        {
            m_ID = id;
        }

        /// <summary>
        /// Each field is formatted with its default ToString, which follows the current culture,
        /// and the results are joined without separators in the order ID, interval, Clean,
        /// VeryClean, Normal, Dirty. With ID 3, interval 12000 and factors 0.9, 0.95, 0.85, 0.8
        /// this gives "3120000.90.950.850.8"; changing the order or the culture changes the hash.
        /// </summary>
        public string CreateHash()
        {
            var hash = this.m_ID.ToString() + this.m_MaintenanceInterval.ToString() + this.m_MFClean.ToString() + this.m_MFVeryClean.ToString() + this.m_MFNormal.ToString() + this.m_MFDirty.ToString();
            return (MD5Hash.ComputeHash(hash));
        }

        public int ID
        {
            get
            {
                return m_ID;
            }

            set
            {
                m_ID = value;
            }
        }

        public double MaintenanceInterval
        {
            get
            {
                return m_MaintenanceInterval;
            }

            set
            {
                m_MaintenanceInterval = value;
            }
        }

        public double MFVeryClean
        {
            get
            {
                return m_MFVeryClean;
            }

            set
            {
                m_MFVeryClean = value;
            }
        }

        public double MFClean
        {
            get
            {
                return m_MFClean;
            }

            set
            {
                m_MFClean = value;
            }
        }

        public double MFNormal
        {
            get
            {
                return m_MFNormal;
            }

            set
            {
                m_MFNormal = value;
            }
        }

        public double MFDirty
        {
            get
            {
                return m_MFDirty;
            }

            set
            {
                m_MFDirty = value;
            }
        }
    }
}
