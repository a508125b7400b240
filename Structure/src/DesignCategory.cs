namespace Structure
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Defines a category in the design tree which is section indepented - It can be usd for parts and products
    /// </summary>
    [Serializable]
    public class DesignCategory : BasicObject
    {
        #region Private Members
        
        /// <summary>
        /// OptionalField lets older serialized categories without this field still deserialize,
        /// leaving the language at 0.
        /// </summary>
        [OptionalField]
        private int m_DisplayLanguage;
        #endregion

        #region Public Methods
        /// <summary>
        /// Initializes a new instance of the DesignCategory class.
        /// </summary>
        public DesignCategory()
        {
            // Both constructors set the node type 20 that marks a design category.
            NodeType = 20;
        }

        /// <summary>
        /// Initializes a new instance of the DesignCategory class.
        /// </summary>
        /// <param name="nodeSubType">Type of the node sub.</param>
        public DesignCategory(int nodeSubType)
        {
            NodeType = 20;
            NodeSubType = nodeSubType;
        }

        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the DX ID. This is a id, which will not change by any database transfer
        /// and so can be used to compare categories between databases.
        /// </summary>
        public int DxID
        {
            get
            {
                // Returns -1 when no UID info value has been stored yet.
                return Convert.ToInt32(GetDialDefinedInfoValue(StructureEnums.InfoTypes.ObjectUID, -1.0));
            }

            set
            {
                SetDialDefinedInfoValue(StructureEnums.InfoTypes.ObjectUID, value);
            }
        }

        /// <summary>
        /// Gets or sets the display language.
        /// </summary>
        /// <value>The display language.</value>
        public int DisplayLanguage
        {
            get
            {
                return m_DisplayLanguage;
            }

            set
            {
                m_DisplayLanguage = value;
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Sets the name.
        /// </summary>
        /// <param name="langID">The langID.</param>
        /// <param name="name">The name.</param>
        public void SetName(int langID, string name)
        {
            // Looks at the first dial-defined LDI of type 10 only; once found the loop always
            // breaks.
            LanguageDependentInformation myLDI = new LanguageDependentInformation();
            int id = -1;
            bool b = false;
            foreach (LanguageDependentInformation ldi in this.m_LangDepInfos)
            {
                // A name of another language is kept in the name LDI's Translations.
                if (ldi.InformationTypeID == 10 && ldi.DialDefined == 1)
                {
                    b = true;
                    id = ldi.ID;
                    if (langID == ldi.LangID)
                    {
                        // Same language: the existing content is overwritten in place and no entry
                        // is added.
                        ldi.Content = name;
                        break;
                    }
                    else
                    {
                        ldi.Translations[langID] = name;
                        break;
                    }
                }
            }

            // No name LDI at all: a new one is added with ID -1, marking it as not yet stored.
            if (!b)
            {
                myLDI.Content = name;
                myLDI.ID = id;
                myLDI.DialDefined = 1;
                myLDI.InformationTypeID = 10;
                myLDI.LangID = langID;
                this.m_LangDepInfos.Add(myLDI);
            }
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <param name="langID">The langID.</param>
        /// <returns>The name in the correlating language.</returns>
        public string GetName(int langID)
        {
            // With no matching LDI this stays a fresh empty instance, so the language and
            // translation lookups run against its defaults.
            LanguageDependentInformation ldi = new LanguageDependentInformation();
            foreach (LanguageDependentInformation myldi in this.m_LangDepInfos)
            {
                if (myldi.InformationTypeID == 10 && myldi.DialDefined == 1)
                {
                    ldi = myldi;
                    break;
                }
            }

            string result = string.Empty;
            // Only the first name LDI is read; a language not matching its own LangID is looked up
            // in its Translations, else the empty string is returned.
            if (ldi.LangID == langID)
            {
                result = ldi.Content;
            }
            else
            {
                string translation;
                if (ldi.Translations.TryGetValue(langID, out translation))
                {
                    result = translation;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns name in display language. If no translation was found the name in the standard langugege is returned
        /// </summary>
        /// <returns>A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.</returns>
        public override string ToString()
        {
            // Empty in the display language falls back to language 0; an empty name in both gives
            // an empty string.
            if (this.GetName(this.DisplayLanguage) == string.Empty)
            {
                return GetName(0);
            }
            else
            {
                return this.GetName(this.DisplayLanguage);
            }
        }

        /// <summary>
        /// Gets the language dependent information holding the name.
        /// </summary>
        /// <returns>The name LDI.</returns>
        public LanguageDependentInformation GetNameLDI()
        {
            // Returns a new unattached LDI rather than null when the category has no name LDI, so
            // edits to it are not stored.
            LanguageDependentInformation ldi = new LanguageDependentInformation();
            foreach (LanguageDependentInformation myldi in this.m_LangDepInfos)
            {
                if (myldi.InformationTypeID == 10 && myldi.DialDefined == 1)
                {
                    ldi = myldi;
                    break;
                }
            }

            return ldi;
        }
        #endregion
    }
}
