/*
 * Abstract base for every node in the data structure, holding an ID, node type codes, a list of
 * Information entries and a list of language-dependent entries. Subclass properties read and write
 * through the protected DialDefined helpers. These helpers only consider entries whose DialDefined
 * flag is 1 and match them on InformationTypeID, leaving other entries untouched. Single-value
 * helpers act on the first match, while the list helpers act on every match. GetSubNodes and
 * FillFromObject use reflection over public properties to find child nodes and to copy values
 * between objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using StructureEnums;

#pragma warning disable SYSLIB0050

namespace Structure
{
    /// <summary>
    /// Super-class of the whole data structure.
    /// </summary>
    [Serializable]
    public abstract class BasicObject
    {
        /// <summary>
        /// Starts at -1, the same ID the helpers below give to newly created entries.
        /// </summary>
        protected int m_ID = -1;
        protected int m_NodeType;
        protected int m_NodeSubType;
        /// <summary>
        /// Holds numeric and string entries, each selected by its InformationTypeID and its
        /// DialDefined flag.
        /// </summary>
        protected List<Information> m_Infos = new List<Information>();

        /// <summary>
        /// Each entry has one main language (LangID with Content) plus a Translations dictionary
        /// keyed by language ID.
        /// </summary>
        protected List<LanguageDependentInformation> m_LangDepInfos = new List<LanguageDependentInformation>();
        private object m_Tag;
        private bool m_LinkOnly;

        protected BasicObject()
        {
        }

        public string Comment
        {
            // Returns string.Empty when there is no dial-defined comment entry.
            get => GetDialDefinedInfoValue(InfoTypes.Comment, string.Empty);
            set => SetDialDefinedInfoValue(InfoTypes.Comment, value);
        }

        public virtual int SortNo
        {
            // The stored value is a double, so the cast truncates toward zero: 3.9 becomes 3.
            // Without an entry the result is 0.
            get => (int)GetDialDefinedInfoValue(InfoTypes.SortNo, 0);
            set => SetDialDefinedInfoValue(InfoTypes.SortNo, value);
        }

        /// <summary>
        /// Updates or creates the string of one language-dependent type. Only the first
        /// dial-defined entry of that type is touched. If langID is its main language, Content
        /// changes; otherwise the value is stored in Translations under langID. A new entry, with
        /// langID as its main language, is added only when no entry of the type exists.
        /// </summary>
        protected void SetDialDefinedLDIString(LanguageDependentInfoTypes ldiType, int langID, string value)
        {
            var ldi = new LanguageDependentInformation();
            int id = -1;
            bool existing = false;
            foreach (LanguageDependentInformation ldiTemp in m_LangDepInfos)
            {
                if (ldiTemp.InformationTypeID == (int)ldiType && ldiTemp.DialDefined == 1)
                {
                    // Found type
                    existing = true;
                    id = ldiTemp.ID;
                    // Example: an entry with main language 1 and Content "Lamp" receives langID 2
                    // and "Lampe"; Translations[2] becomes "Lampe" and Content stays "Lamp".
                    if (langID == ldiTemp.LangID)
                    {
                        // Found same language
                        ldiTemp.Content = value;
                    }
                    else
                    {
                        // Save translation
                        // No existing translation
                        if (ldiTemp.Translations.ContainsKey(langID) == false)
                        {
                            // Add new translation
                            ldiTemp.Translations.Add(langID, value);
                        }
                        else
                        {
                            // Replace existing translation
                            ldiTemp.Translations[langID] = value;
                        }
                    }

                    // Stops at the first entry of the type, so later entries of the same type are
                    // never updated.
                    break;
                }
            }

            if (existing == false)
            {
                // New  

                ldi.Content = value;
                // This branch runs only when nothing matched, so id is still -1 here.
                ldi.ID = id;
                ldi.DialDefined = 1;
                ldi.InformationTypeID = (int)ldiType;
                ldi.LangID = langID;
                m_LangDepInfos.Add(ldi);
            }
        }

        /// <summary>
        /// Replaces a whole entry, including its translations. The first dial-defined entry with
        /// the same InformationTypeID is removed and ldi is appended at the end. The incoming ldi's
        /// own DialDefined flag is not checked, and a null argument changes nothing.
        /// </summary>
        protected void SetDialDefinedLDI(LanguageDependentInformation ldi)
        {
            if (ldi == null)
            {
                return;
            }

            LanguageDependentInformation toRemove = null;
            foreach (LanguageDependentInformation ldiTemp in m_LangDepInfos)
            {
                if (ldiTemp.InformationTypeID == ldi.InformationTypeID && ldiTemp.DialDefined == 1)
                {
                    toRemove = ldiTemp;
                    break;
                }
            }

            if (toRemove != null)
            {
                // Only one matching entry is removed; any further entries of the same type stay in
                // the list.
                m_LangDepInfos.Remove(toRemove);
            }

            m_LangDepInfos.Add(ldi);
        }

        /// <summary>
        /// Returns the main content when langID equals the first matching entry's language,
        /// otherwise that entry's translation for langID, otherwise string.Empty. It never falls
        /// back to another language.
        /// </summary>
        protected string GetDialDefinedLDIString(LanguageDependentInfoTypes ldiType, int langID)
        {
            string val = string.Empty;
            foreach (LanguageDependentInformation ldiTemp in m_LangDepInfos)
            {
                if (ldiTemp.InformationTypeID == (int)ldiType && ldiTemp.DialDefined == 1)
                {
                    // Found type
                    if (ldiTemp.LangID == langID)
                    {
                        // Found same language
                        val = ldiTemp.Content;
                        break;
                    }
                    else
                    {
                        // Try to find translation
                        if (ldiTemp.Translations.TryGetValue(langID, out string trans))
                        {
                            // Translation found
                            val = trans;
                        }

                        // Stops at the first entry of the type even when it has no translation, so
                        // later entries of that type are never consulted.
                        break;
                    }
                }
            }

            return val;
        }

        /// <summary>
        /// Returns the stored entry itself, so changes to it change this node. Returns null when no
        /// dial-defined entry of the type exists.
        /// </summary>
        protected LanguageDependentInformation GetDialDefinedLDI(LanguageDependentInfoTypes ldiType)
        {
            foreach (LanguageDependentInformation ldiTemp in m_LangDepInfos)
            {
                if (ldiTemp.InformationTypeID == (int)ldiType && ldiTemp.DialDefined == 1)
                {
                    // Found type      
                    return ldiTemp;
                }
            }

            return null;
        }

        /// <summary>
        /// Searches through the LDI of type ldiType for a language dependent string value
        /// </summary>
        /// <param name="ldiType">LDI type to search for</param>
        /// <param name="langID">Language that is desired</param>
        /// <param name="defaultLangID">Default language</param>
        /// <returns>String in language</returns>
        protected string GetDialDefinedLDIString(
            LanguageDependentInfoTypes ldiType,
            int langID,
            int defaultLangID)
        {
            // Checks the first dial-defined entry of the type in this order: main content in
            // langID, translation in langID, translation in defaultLangID, main content if its
            // language is defaultLangID and not null, translation for language 0, and main content
            // if its language is 0. Example: main language 1 with Translations {0:"x"}, langID 2
            // and defaultLangID 3 yields "x".
            string val = string.Empty;
            foreach (LanguageDependentInformation ldiTemp in m_LangDepInfos)
            {
                if (ldiTemp.InformationTypeID == (int)ldiType && ldiTemp.DialDefined == 1)
                {
                    // Found type correct type
                    if (ldiTemp.LangID == langID)
                    {
                        // Found correct language
                        val = ldiTemp.Content;
                        break;
                    }
                    else
                    {
                        // Wrong language     

                        // Step 1: Try to find desired translation
                        if (ldiTemp.Translations.TryGetValue(langID, out string trans))
                        {
                            // Found right translation
                            val = trans;
                            break;
                        }

                        // Step 2: Try to find default translation
                        if (ldiTemp.Translations.TryGetValue(defaultLangID, out trans))
                        {
                            // Found default translation
                            val = trans;
                            break;
                        }

                        // Step 3: Check default language content
                        if (ldiTemp.LangID == defaultLangID && ldiTemp.Content != null)
                        {
                            // Default language from item
                            val = ldiTemp.Content;
                            break;
                        }

                        // Step 4: Make a last -try with neutral language translation
                        if (ldiTemp.Translations.TryGetValue(0, out trans))
                        {
                            // Found neutral language translation
                            val = trans;
                            break;
                        }

                        // Step 5: Now default language item content to display something
                        if (ldiTemp.LangID == 0)
                        {
                            // That's the neutral language item
                            val = ldiTemp.Content;
                        }

                        // If no step matched, val is still string.Empty.
                        break;
                    }
                }
            }

            return val;
        }

        // Gets the value of the information found at infoType
        protected double GetDialDefinedInfoValue(InfoTypes infoType, double defaultValue)
        {
            foreach (Information info in m_Infos)
            {
                if (info.InformationTypeID == (int)infoType && info.DialDefined == 1)
                {
                    return info.NumericContent;
                }
            }

            return defaultValue;
        }

        // Gets the value of the information found at infoType
        protected string GetDialDefinedInfoValue(InfoTypes infoType, string defaultValue)
        {
            foreach (Information info in m_Infos)
            {
                if (info.InformationTypeID == (int)infoType && info.DialDefined == 1)
                {
                    return info.Content;
                }
            }

            return defaultValue;
        }

        // Gets all infos of type infoType
        protected List<string> GetDialDefinedInfoValueList(InfoTypes infoType, string valueType)
        {
            // The valueType argument only selects this overload. Every matching Content is
            // returned in list order, and an empty list is returned when nothing matches.
            List<string> val = new List<string>();
            foreach (Information info in m_Infos)
            {
                if (info.InformationTypeID == (int)infoType && info.DialDefined == 1)
                {
                    val.Add(info.Content);
                }
            }

            return val;
        }

        // Gets all infos of type infoType
        protected List<double> GetDialDefinedInfoValueList(InfoTypes infoType, double valueType)
        {
            // The numeric counterpart collects NumericContent of every matching entry in list
            // order.
            List<double> val = new List<double>();
            foreach (Information info in m_Infos)
            {
                if (info.InformationTypeID == (int)infoType && info.DialDefined == 1)
                {
                    val.Add(info.NumericContent);
                }
            }

            return val;
        }

        // Remove all infos from the node that are of type infoType
        protected int ClearDialDefinedInfoList(InfoTypes infoType)
        {
            int val = 0;
            // Iterates backwards so RemoveAt does not shift entries that have not been visited
            // yet. The return value is the number removed; for example, three matching entries
            // give 3.
            for (int i = m_Infos.Count - 1; i >= 0; i--)
            {
                if (m_Infos[i].InformationTypeID == (int)infoType && m_Infos[i].DialDefined == 1)
                {
                    m_Infos.RemoveAt(i);
                    val++;
                }
            }

            return val;
        }

        // Removes all infos that match the type and the string value
        protected int DeleteDialDefinedInfoFromList(InfoTypes infoType, string value)
        {
            int val = 0;
            for (int i = m_Infos.Count - 1; i >= 0; i--)
            {
                // String equality here is by value and case-sensitive.
                if (m_Infos[i].InformationTypeID == (int)infoType && m_Infos[i].DialDefined == 1 && m_Infos[i].Content == value)
                {
                    m_Infos.RemoveAt(i);
                    val++;
                }
            }

            return val;
        }

        // Removes all infos that match the type and the numeric value
        protected int DeleteDialDefinedInfoFromList(InfoTypes infoType, double value)
        {
            int val = 0;
            for (int i = m_Infos.Count - 1; i >= 0; i--)
            {
                // Values must be exactly equal as doubles, so 0.1 + 0.2 does not match 0.3.
                if (m_Infos[i].InformationTypeID == (int)infoType && m_Infos[i].DialDefined == 1 && m_Infos[i].NumericContent == value)
                {
                    m_Infos.RemoveAt(i);
                    val++;
                }
            }

            return val;
        }

        protected void AddDialDefinedInfoToList(InfoTypes infoType, double value)
        {
            // Counts equal entries so the value is added only when the type does not already hold
            // it, which keeps each value once per type.
            int existingInfos = 0;
            for (int i = m_Infos.Count - 1; i >= 0; i--)
            {
                if (m_Infos[i].InformationTypeID == (int)infoType && m_Infos[i].DialDefined == 1 && m_Infos[i].NumericContent == value)
                {
                    existingInfos++;
                }
            }

            if (existingInfos == 0)
            {
                // New entries get empty Content and ID -1.
                var toAdd = new Information();
                toAdd.Content = string.Empty;
                toAdd.NumericContent = value;
                toAdd.ID = -1;
                toAdd.DialDefined = 1; // True
                toAdd.InformationTypeID = (int)infoType;
                m_Infos.Add(toAdd);
            }
        }

        protected void AddDialDefinedInfoToList(InfoTypes infoType, string value)
        {
            int existingInfos = 0;
            for (int i = m_Infos.Count - 1; i >= 0; i--)
            {
                // The duplicate check compares Content by value, as in the string delete above.
                if (m_Infos[i].InformationTypeID == (int)infoType && m_Infos[i].DialDefined == 1 && m_Infos[i].Content == value)
                {
                    existingInfos++;
                }
            }

            if (existingInfos == 0)
            {
                var toAdd = new Information();
                toAdd.Content = string.Empty;
                toAdd.Content = value;
                toAdd.ID = -1;
                toAdd.DialDefined = 1; // True
                toAdd.InformationTypeID = (int)infoType;
                m_Infos.Add(toAdd);
            }
        }

        // Sets the value of the information found at infoType
        protected void SetDialDefinedInfoValue(InfoTypes infoType, string value)
        {
            // Overwrites Content of the first matching entry and leaves its numeric part as it
            // was. A new entry with ID -1 is appended when no entry matches.
            int id = -1;
            bool existing = false;
            foreach (Information info in m_Infos)
            {
                if (info.InformationTypeID == (int)infoType && info.DialDefined == 1)
                {
                    existing = true;
                    id = info.ID;
                    info.Content = value;
                    break;
                }
            }

            if (existing == false)
            {
                var info = new Information();
                info.Content = value;
                info.ID = id;
                info.DialDefined = 1;
                info.InformationTypeID = (int)infoType;
                m_Infos.Add(info);
            }
        }

        // Sets the value of the information found at infoType
        protected void SetDialDefinedInfoValue(InfoTypes infoType, double value)
        {
            int id = -1;
            bool existing = false;
            foreach (Information info in m_Infos)
            {
                if (info.InformationTypeID == (int)infoType && info.DialDefined == 1)
                {
                    existing = true;
                    id = info.ID;
                    // Content is cleared so a string read of this type returns empty text instead
                    // of an earlier string.
                    info.Content = string.Empty;
                    info.NumericContent = value;
                    break;
                }
            }

            if (existing == false)
            {
                var info = new Information();
                info.Content = string.Empty;
                info.NumericContent = value;
                info.ID = id;
                info.DialDefined = 1;
                info.InformationTypeID = (int)infoType;
                m_Infos.Add(info);
            }
        }

        public void SetTranslationSavingMode(bool saveTranslations)
        {
            // Flags every language-dependent entry, whether or not it is dial-defined.
            foreach (LanguageDependentInformation ldi in LangDepInfos)
            {
                ldi.SaveTranslations = saveTranslations;
            }
        }

        // Gets a list of the direct sub nodes
        public ArrayList GetSubNodes()
        {
            // Collects direct child BasicObjects by reflecting over public properties. It takes
            // the items of any IList property except byte arrays, plus the value of any
            // class-typed property. Values that are not BasicObjects are skipped, and
            // ArrayList.Contains keeps each object only once. The order follows GetProperties,
            // which does not guarantee an order.
            var ret = new ArrayList();

            foreach (PropertyInfo p in GetType().GetProperties())
            {
                if (p.PropertyType.GetInterface("System.Collections.IList") != null)
                {
                    // List like property
                    if (typeof(byte[]).IsAssignableFrom(p.PropertyType) == false)
                    {
                        // Not a byte array
                        var l = (IList)p.GetValue(this, null);
                        if (l != null && l.Count > 0)
                        {
                            foreach (object o in l)
                            {
                                if (o is BasicObject && !ret.Contains(o))
                                {
                                    ret.Add(o);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Single object
                    object o = null;
                    // Value-type properties are never read, because they cannot hold a
                    // BasicObject.
                    if (p.PropertyType.IsClass)
                    {
                        o = p.GetValue(this, null);
                    }

                    if (o is BasicObject && !ret.Contains(o))
                    {
                        ret.Add(o);
                    }
                }
            }

            return ret;
        }

        // Copies properties that exist in both this object and transfers the value from the given object
        public void FillFromObject(object obj)
        {
            // For each public property of this object, looks for a source property with the same
            // name and the same type full name, and copies its value if the target is writable.
            // Reference values are assigned, not cloned, so lists such as Infos end up shared with
            // obj. A null obj throws at obj.GetType().
            Type thisType = GetType();
            Type objType = obj.GetType();

            PropertyInfo[] thisProperties = thisType.GetProperties();
            PropertyInfo[] objProperties = objType.GetProperties();

            foreach (PropertyInfo prop in thisProperties)
            {
                foreach (PropertyInfo objProp in objProperties)
                {
                    if (prop.Name == objProp.Name && prop.PropertyType.FullName == objProp.PropertyType.FullName)
                    {
                        // Found matching property in source
                        if (prop.CanWrite)
                        {
                            // Exceptions from the source getter or the target setter are
                            // swallowed, so one failing property does not stop the rest from being
                            // copied.
                            try
                            {
                                // Set value
                                prop.SetValue(this, objProp.GetValue(obj, null), null);
                            }
                            catch
                            {
                                // Catch exception for protected/read only
                            }
                        }

                        // Stops at the first matching source property, whether or not a value was
                        // copied.
                        break;
                    }
                }
            }
        }

        #region Properties

        public bool LinkOnly { get => m_LinkOnly; set => m_LinkOnly = value; }

        public int ID { get => m_ID; set => m_ID = value; }

        public int NodeType { get => m_NodeType; set => m_NodeType = value; }

        public int NodeSubType { get => m_NodeSubType; set => m_NodeSubType = value; }

        protected object Tag { get => m_Tag; set => m_Tag = value; }

        public List<Information> Infos { get => m_Infos; set => m_Infos = value; }

        public List<LanguageDependentInformation> LangDepInfos
        {
            get => m_LangDepInfos;
            set => m_LangDepInfos = value;
        }

        #endregion
    }
}
