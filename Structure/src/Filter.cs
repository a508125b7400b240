using System;
using StructureEnums;

namespace Structure
{
    /// <summary>
    /// The filter class represents a dxf color filter
    /// </summary>
    [Serializable]
    public class Filter : Geometry
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Filter"/> class.
        /// </summary>
        public Filter()
        {
            // Filters share the light node type with Equipment and are told apart only by the
            // subtype.
            NodeType = (int)TreeStructureTypes.ObjectLight;
            NodeSubType = (int)EquipmentTypes.Filter;

        }

        #region Properties

        /// <summary>
        /// Gets or sets the pictures filter object. The underlying attachment type is "Filter Picture"
        /// </summary>
        public File Picture
        {
            get
            {
                for (int i = 0; i < this.Files.Count; i++)
                {
                    // Only the first file of Image subtype is taken as the picture.
                    if (this.Files[i] != null && this.Files[i].NodeSubType == (int)FileAttachmentTypes.Image)
                    {
                        return (File)this.Files[i];
                    }
                }
                return null;
            }

            set
            {
                bool replace = false;

                for (int i = 0; i < this.Files.Count; i++)
                {
                    if (this.Files[i] != null && this.Files[i].NodeSubType == (int)FileAttachmentTypes.Image)
                    {
                        // A null value replaces an existing picture slot with null rather than
                        // removing it from the list.
                        this.Files[i] = value;
                        replace = true;
                        break;
                    }
                }

                if (!replace && value != null)
                {
                    // A newly added picture gets its subtype forced to Image so the getter can
                    // find it; a replaced one keeps its own subtype.
                    value.NodeSubType = (int)FileAttachmentTypes.Image;
                    this.Files.Add(value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the update GUID.
        /// </summary>
        /// <value>The update GUID.</value>
        public string UpdateGUID
        {
            get
            {
                return this.GetDialDefinedInfoValue(InfoTypes.FilterUpdateGuid, string.Empty);
            }
            // Internal set, so only this assembly can change the update GUID.
            internal set
            {
                SetDialDefinedInfoValue(InfoTypes.FilterUpdateGuid, value);
            }
        }

        /// <summary>
        /// Gets or sets the LDI representing the GEN 2 D filter name.
        /// </summary>
        /// <value>The D2 name property LDI</value>
        public LanguageDependentInformation Name
        {
            get
            {
                return GetDialDefinedLDI(LanguageDependentInfoTypes.D2Name);
            }
            set
            {
                // Only a dial-defined LDI of the D2Name type is accepted; anything else throws
                // instead of being stored under the wrong type.
                if (value != null &&
                    value.DialDefined == 1 &&
                    value.InformationTypeID == (int)LanguageDependentInfoTypes.D2Name)
                {
                    SetDialDefinedLDI(value);
                }
                else
                {
                    throw new ArgumentException("The LDI is null, has the wrong information type or is not dialdefined!");
                }
            }
        }

        /// <summary>
        /// Gets or sets the LDI representing the filter number.
        /// </summary>
        /// <value>The D2 filter number property LDI</value>
        public LanguageDependentInformation Number
        {
            get
            {
                return GetDialDefinedLDI(LanguageDependentInfoTypes.D2Number);
            }
            set
            {
                // Same rule as Name, checked against the D2Number type.
                if (value != null &&
                    value.DialDefined == 1 &&
                    value.InformationTypeID == (int)LanguageDependentInfoTypes.D2Number)
                {
                    SetDialDefinedLDI(value);
                }
                else
                {
                    throw new ArgumentException("The LDI is null, has the wrong information type or is not dialdefined!");
                }
            }
        }
        #endregion

        #region methods

        /// <summary>
        /// Gets the number in the given language identifier.
        /// </summary>
        /// <param name="langID">The language identifier.</param>
        /// <returns>The number in the correlating language</returns>
        public string GetNumber(int langID)
        {
            return this.GetDialDefinedLDIString(LanguageDependentInfoTypes.D2Number, langID);
        }
        /// <summary>
        /// Gets the description in the given given language identifier.
        /// </summary>
        /// <param name="langID">The language identifier.</param>
        /// <returns>The description in the correlating language</returns>
        public string GetDescription(int langID)
        {
            return this.GetDialDefinedLDIString(LanguageDependentInfoTypes.D2Description, langID);
        }

        /// <summary>
        /// Gets the name in the given language identifier.
        /// </summary>
        /// <param name="langID">The language identifier.</param>
        /// <returns>The name in the corresponding language</returns>
        public string GetName(int langID)
        {
            return this.GetDialDefinedLDIString(LanguageDependentInfoTypes.D2Name, langID);
        }

        /// <summary>
        /// Sets the name.
        /// </summary>
        /// <param name="langID">The language ID.</param>
        /// <param name="name">The name.</param>
        public void SetName(int langID, string name)
        {
            this.SetDialDefinedLDIString(LanguageDependentInfoTypes.D2Name, langID, name);
        }

        /// <summary>
        /// Sets the description.
        /// </summary>
        /// <param name="langID">The language ID.</param>
        /// <param name="description">The description.</param>
        public void SetDescription(int langID, string description)
        {
            SetDialDefinedLDIString(LanguageDependentInfoTypes.D2Description, langID, description);
        }

        /// <summary>
        /// Sets the number in the given language identifier.
        /// </summary>
        /// <param name="langID">The language identifier.</param>
        /// <param name="number">The number.</param>
        public void SetNumber(int langID, string number)
        {
            this.SetDialDefinedLDIString(LanguageDependentInfoTypes.D2Number, langID, number);
        }
        #endregion
    }
}
