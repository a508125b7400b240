/*
 * Holds photometry values in private fields behind pass-through properties, with no checks,
 * conversions or side effects on get or set. PhotometricGeometry creates one instance in its
 * constructor and forwards its photometry setters here, recreating the instance first if its
 * PhotoData was set to null, while its getters read this object directly. Because the class is
 * marked Serializable, every field, the obsolete position and rotation ones included, is part of
 * its serialized form.
 */
namespace Structure
{
    using Structure.IO.FileEntities.Base;
    using System;
    using StructureEnums;

    /// <summary>
    /// A plain serializable holder of photometry settings. Its defaults stand when a value was
    /// never set.
    /// </summary>
    [Serializable]
    public class PhotometryData
    {
        /// <summary>
        /// A correction factor of 1 leaves the flux unchanged until something sets it.
        /// </summary>
        private double m_FluxCorrectionFactor = 1;
        /// <summary>
        /// An ID of -1 marks data that has no stored record yet.
        /// </summary>
        private int m_ID = -1;
        /// <summary>
        /// Fields without an initializer start at the C# defaults, so a new instance has
        /// CIELightEmittingObjTypeID 0, DimValue 0.0 and Emergency false.
        /// </summary>
        private int m_CIELightEmittingObjTypeID;
        private double m_DimValue;
        private bool m_Emergency;
        /// <summary>
        /// These non-zero defaults (override allowed, update flag, insertion side and distribution
        /// type all set to 1) apply until they are loaded or assigned.
        /// </summary>
        private bool m_LampCanOverridePhotometry = true;
        private int m_LampUpdateFlag = 1;
        private int m_LDTInsertionSide = 1;
        private int m_LumDistType = 1;
        /// <summary>
        /// ParasiticPower and the six position and rotation fields below it all start at 0.0.
        /// </summary>
        private double m_ParasiticPower;
        private double m_PosX;
        private double m_PosY;
        private double m_PosZ;
        private double m_RotX;
        private double m_RotY;
        private double m_RotZ;

        /// <summary>
        /// The body is empty because field initializers run before it and already set every default
        /// value.
        /// </summary>
        public PhotometryData()
        {
        }

        /// <summary>
        /// The setter accepts any int, so a caller can set the ID back to -1 with no check.
        /// </summary>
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

        /// <summary>
        /// The Rot and Pos values are still stored and serialized, even though they are marked
        /// obsolete.
        /// </summary>
        [Obsolete("Wird nicht verwendet: Zur Rotation der LEO-Fläche GeoModX benutzen!")]
        public double RotX
        {
            get
            {
                return m_RotX;
            }

            set
            {
                m_RotX = value;
            }
        }

        [Obsolete("Wird nicht verwendet: Zur Rotation der LEO-Fläche GeoModY benutzen!")]
        public double RotY
        {
            get
            {
                return m_RotY;
            }

            set
            {
                m_RotY = value;
            }
        }

        [Obsolete("Wird nicht verwendet: Zur Rotation der LEO-Fläche GeoModZ benutzen!")]
        public double RotZ
        {
            get
            {
                return m_RotZ;
            }

            set
            {
                m_RotZ = value;
            }
        }

        [Obsolete("Wird nicht verwendet: Zur Positionierung der LEO-Fläche GeoModX benutzen!")]
        public double PosX
        {
            get
            {
                return m_PosX;
            }

            set
            {
                m_PosX = value;
            }
        }

        [Obsolete("Wird nicht verwendet: Zur Positionierung der LEO-Fläche GeoModY benutzen!")]
        public double PosY
        {
            get
            {
                return m_PosY;
            }

            set
            {
                m_PosY = value;
            }
        }

        [Obsolete("Wird nicht verwendet: Zur Positionierung der LEO-Fläche GeoModZ benutzen!")]
        public double PosZ
        {
            get
            {
                return m_PosZ;
            }

            set
            {
                m_PosZ = value;
            }
        }

        /// <summary>
        /// Any int is stored as given, with no range check against a set of known distribution
        /// types.
        /// </summary>
        public int LumDistType
        {
            get
            {
                return m_LumDistType;
            }

            set
            {
                m_LumDistType = value;
            }
        }

        public double DimValue
        {
            get
            {
                return m_DimValue;
            }

            set
            {
                m_DimValue = value;
            }
        }

        public bool Emergency
        {
            get
            {
                return m_Emergency;
            }

            set
            {
                m_Emergency = value;
            }
        }

        public int CIELightEmittingObjTypeID
        {
            get
            {
                return m_CIELightEmittingObjTypeID;
            }

            set
            {
                m_CIELightEmittingObjTypeID = value;
            }
        }

        public double ParasiticPower
        {
            get
            {
                return m_ParasiticPower;
            }

            set
            {
                m_ParasiticPower = value;
            }
        }

        public bool LampCanOverridePhotometry
        {
            get
            {
                return m_LampCanOverridePhotometry;
            }

            set
            {
                m_LampCanOverridePhotometry = value;
            }
        }

        public int LampUpdateFlag
        {
            get
            {
                return m_LampUpdateFlag;
            }

            set
            {
                m_LampUpdateFlag = value;
            }
        }

        /// <summary>
        /// Zero, negative or non-finite values are stored unchanged, so whatever uses this factor
        /// must handle them.
        /// </summary>
        public double FluxCorrectionFactor
        {
            get
            {
                return m_FluxCorrectionFactor;
            }

            set
            {
                m_FluxCorrectionFactor = value;
            }
        }

        /// <summary>
        /// Like the other setters, this one stores any int, so values other than the default 1 pass
        /// through without a check.
        /// </summary>
        public int LDTInsertionSide
        {
            get
            {
                return m_LDTInsertionSide;
            }

            set
            {
                m_LDTInsertionSide = value;
            }
        }
    }
}
