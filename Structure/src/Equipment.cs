namespace Structure
{
    using System;
    using System.Globalization;
    using Dial.Security.Cryptography;
    using StructureEnums;

    /// <summary>
    /// Definiert eine Lampe in einem Lichtpunkt
    /// </summary>
    [Serializable]
    public class Equipment : Geometry, IComparable<Equipment>
    {
        #region Public Methods
        /// <summary>
        /// Vergleicht diese Instanz mit der angegeben Instanz und gibt eine Ganzzahl zurück, 
        /// die angibt, ob die Position von dieser Instanz in der Sortierreihenfolge vor, nach oder 
        /// an derselben Stelle wie die Position der angegebenen Instanz steht.
        /// </summary>
        /// <param name="other">Die Instanz, mit der verglichen werden soll.</param>
        /// <returns>
        /// Ein vorzeichenbehafteteter Integer, der angibt, ob diese Instanz in der Sortierreihenfolge vor, 
        /// an derselben Stelle wie oder nach der angegebenen Instanz steht.
        /// </returns>
        public int CompareTo(Equipment other)
        {
            // Orders by SortNo, then by ID, so equal sort numbers still give a stable order.
            int result = SortNo.CompareTo(other.SortNo);
            return result == 0 ? ID.CompareTo(other.ID) : result;
        }

        private void SetPhotometryFile(File photometryFile)
        {                        
            bool replace = false;

            for (int i = 0; i < Files.Count; i++)
            {
                // Replaces only the first photometry file; a null argument overwrites that slot
                // with null, removing the file from lookup.
                if (Files[i] != null && Files[i].NodeSubType == (int)FileAttachmentTypes.Photometry)
                {                    
                    Files[i] = photometryFile;
                    replace = true;
                    break;
                }
            }

            // Unlike Filter.Picture, the subtype of an added file is not set here, so it must
            // already be Photometry for the getter to find it.
            if (replace == false && photometryFile != null)
            {                
                Files.Add(photometryFile);
            }

        }

        /// <summary>
        /// Setzt den Wert, ob die Lampe die Lichtstärke im Photometriefile überschreiben kann
        /// </summary>
        /// <param name="lampCanOverridePhotometry">true wenn die Lampe die Lichtstärker im Photometriefile überschreiben kann.</param>
        private void SetLampCanOverridePhotometry(bool lampCanOverridePhotometry)
        {
            int val = 0;
            // Stored as 1 or 0 because info values are numeric; the getter treats only exactly 1
            // as true.
            if (lampCanOverridePhotometry == true)
            {
                val = 1;
            }

            SetDialDefinedInfoValue(InfoTypes.OverridePhotometry, val);
        }

        /// <summary>
        /// Setzt den Lampenlichtstrom CorrectionFaktor
        /// </summary>
        /// <param name="correctionFactor">Correction Factor.</param>
        private void SetFluxCorrectionFactor(double correctionFactor)
        {
            SetDialDefinedInfoValue(InfoTypes.FluxCorrectionFactor, correctionFactor);
        }

        private void SetChargingPower(double chargingPower)
        {
            SetDialDefinedInfoValue(InfoTypes.ChargingPower, chargingPower);
        }

        private void SetStandbyPower(double standbyPower)
        {
            SetDialDefinedInfoValue(InfoTypes.StandbyPower, standbyPower);
        }

        /// <summary>
        /// Sets the total load.
        /// </summary>
        /// <param name="totalLoad">The total load.</param>        
        private void SetTotalLoad(double totalLoad)
        {
            SetDialDefinedInfoValue(InfoTypes.TotalLoad, totalLoad);
        }

        /// <summary>
        /// Returns a short description with the number of lamps, the total load and,
        /// if it differs from 1, the emergency ballast lumen factor.
        /// </summary>
        /// <returns>The description of the equipment.</returns>
        public override string ToString()
        {
            // The tolerance keeps values like 0.999999 out of the text; e.g. factor 0.5 gives "2x
            // Lamp (36W) (EBLF: 0.500)".
            if (Math.Abs(EmergencyBallastLumenFactor - 1.0) > 0.00001)
            {
                return NoLamps.ToString() + "x Lamp (" + TotalLoad.ToString() + "W) (EBLF: " + EmergencyBallastLumenFactor.ToString("0.000") + ")";
            }

            return NoLamps.ToString() + "x Lamp (" + TotalLoad.ToString() + "W)";
        }
        #endregion // Methods

        #region Properties
        /// <summary>
        /// Gets a value indicating whether the instance is the default equipment.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is default; otherwise, <c>false</c>.
        /// </value>
        public bool IsDefault
        {
            // The equipment with SortNo 0 is treated as the default, so more than one can count as
            // default.
            get { return this.SortNo == 0; }            
        }

        /// <summary>
        /// Gibt den Wert des Lampenlichtstromes in Prozent zurück
        /// </summary>
        public double FluxCorrectionFactor
        {
            // Defaults to 1.0 when not stored, meaning no correction.
            get { return GetDialDefinedInfoValue(InfoTypes.FluxCorrectionFactor, 1.0); }            
            set { SetFluxCorrectionFactor(value); }
        }
        
        /// <summary>
        /// Gets or sets the emergency ballast lumen factor.
        /// </summary>
        public double EmergencyBallastLumenFactor
        {
            get { return GetDialDefinedInfoValue(InfoTypes.EmergencyBallastLumenFactor, 1.0); }
            set { SetDialDefinedInfoValue(InfoTypes.EmergencyBallastLumenFactor, value); }
        }

        /// <summary>
        /// Gets or sets the standby power.
        /// </summary>
        /// <value>
        /// The standby power.
        /// </value>
        public double StandbyPower
        {
            get { return GetDialDefinedInfoValue(InfoTypes.StandbyPower, 0d); }
            set { this.SetStandbyPower(value); }
        }

        /// <summary>
        /// Gets or sets the charging power.
        /// </summary>
        /// <value>
        /// The charging power.
        /// </value>
        public double ChargingPower
        {
            get { return GetDialDefinedInfoValue(InfoTypes.ChargingPower, 0d); }
            set { this.SetChargingPower(value); }
        }
       
        /// <summary>
        /// Representiert die Anzahl der Lampen in der Leuchte
        /// </summary>
        public int NoLamps
        {
            // The stored double is truncated to int, so 2.9 reads as 2.
            get { return (int)GetDialDefinedInfoValue(InfoTypes.NoLamps, 0d); }
            set { SetDialDefinedInfoValue(InfoTypes.NoLamps, value); }
        }
        
        /// <summary>
        /// Gibt einen Wert an, ob die Lampe im Photometriefile verwendete Lichtstärke überschreiben kann
        /// </summary>
        public bool LampCanOverridePhotometry
        {
            get
            {
                int val = Convert.ToInt32(GetDialDefinedInfoValue(InfoTypes.OverridePhotometry, 0d));
                return val == 1 ? true : false;
            }

            set { SetLampCanOverridePhotometry(value); }
        }
        
        /// <summary>
        /// Gets or sets the position.
        /// </summary>
        /// <value>
        /// The position.
        /// </value>
        public string Position
        {
            get
            {
                return GetDialDefinedInfoValue(InfoTypes.Position, string.Empty);
            }

            set
            {
                SetDialDefinedInfoValue(InfoTypes.Position, value);
            }
        }

        /// <summary>
        /// Representiert die Gesamtlast der Lampen
        /// </summary>
        public double TotalLoad
        {
            get { return GetDialDefinedInfoValue(InfoTypes.TotalLoad, 0d); }
            set { SetTotalLoad(value); }
        }
        
        /// <summary>
        /// Representiert das Photometriefile des Lampenstandortes
        /// </summary>
        public File PhotometryFile
        {
            get 
            {
                for (int i = 0; i < this.Files.Count; i++)
                {
                    if (this.Files[i] != null && this.Files[i].NodeSubType == (int)FileAttachmentTypes.Photometry)
                    {
                        return (File)this.Files[i];
                    }
                }
                return null;
            }

            set
            {                
                SetPhotometryFile(value);
            }
        }

        public int StandardLampID
        {
            // Returns -1 when no standard lamp is stored.
            get { return Convert.ToInt32(GetDialDefinedInfoValue(InfoTypes.StandardLampId, -1.0)); }
            set { SetDialDefinedInfoValue(InfoTypes.StandardLampId, value); }
        }
        #endregion
        
        #region Constructors / Destructor
        /// <summary>
        /// Initializes a new instance of the Equipment class.
        /// </summary>
        public Equipment()
        {
            NodeType = (int)TreeStructureTypes.ObjectLight;
            NodeSubType = (int)EquipmentTypes.LampPosition;            
        }

        /// <summary>
        /// Initializes a new instance of the Equipment class.
        /// </summary>
        /// <param name="id">The id.</param> 
        /// <param name="noLamps">The no lamps.</param>
        /// <param name="totalLoad">The total load.</param>
        public Equipment(int id, int noLamps, double totalLoad)
        {
            this.ID = id;
            NodeType = (int)TreeStructureTypes.ObjectLight;
            NodeSubType = (int)EquipmentTypes.LampPosition;            
            NoLamps = noLamps;
            // The setters store NoLamps and TotalLoad as info values, not fields.
            TotalLoad = totalLoad;
        }
        #endregion

        #region Public Methods (Verification)
        /// <summary>
        /// Checks this instance.
        /// </summary>
        /// <returns>true if lamp is valid; otherwise returns false.</returns>
        public bool Check()
        {
            // Valid only with positive load and at least one lamp; both default to 0, so a new
            // Equipment() fails this check.
            if (this.TotalLoad <= 0.0)
            {
                return false;
            }            
            
            if (this.NoLamps <= 0)
            {
                return false;
            }           

            return true;
        }

        /// <summary>
        /// ErechnRet den Hash
        /// </summary>
        /// <returns>Der Hash</returns>
        public string CreateHash()
        {
            // The load is formatted with the current culture, so the same equipment hashes
            // differently under cultures with another decimal separator, e.g. "236.5" versus
            // "236,5".
            return MD5Hash.ComputeHash(this.NoLamps.ToString() + this.TotalLoad.ToString(CultureInfo.CurrentCulture));            
        }
        #endregion // Methods
    }
}
