/*
 * Models a named group whose data all lives in one content list of NumberedObject wrappers, each
 * holding a content object and a sort number. The predefined properties have no fields of their
 * own. Each getter scans the list for the first entry that matches a content type plus either an
 * info type with DialDefined 1 or a file subtype with a sort number. Each setter overwrites that
 * entry in place or appends a new one. Names come from a language-dependent Name entry, and
 * ToString, NameString and CompareTo build on that lookup together with SortNo and SortMode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization.Formatters.Soap;
using StructureEnums;

namespace Structure
{
    /// <summary>
    /// Group class, that has a content list, which can contain informations, tests, etc. To show all
    /// Content index: private List<NumberedObject> m_ContentList = new List<NumberedObject>();
    /// 
    /// There are some predefined properties: Description, Picture1, Picture2, UpdateGUID.
    /// 
    /// You can set the sort mode with the property "SortMode".
    /// </summary>
    [System.Serializable()]
    public class Group : BasicObject, IComparable<Group>
    {

        #region private Variablen

        /// <summary>
        /// Holds every stored value of the group. Entries may share a sort number, so lookups tell
        /// them apart by content type and info type.
        /// </summary>
        private List<NumberedObject> m_ContentList = new List<NumberedObject>();


        /// <summary>
        /// OptionalField lets data serialized without these fields still deserialize. The fields
        /// then keep their defaults: language 0 and the enum's zero value.
        /// </summary>
        [OptionalField()]
        private int m_DisplayLanguage; // genutzte Sprache

        [OptionalField()]
        private SortMode m_SortMode;
        #endregion

        #region Konstruktoren
        public Group()
            : base()
        {

        }
        #endregion

        #region Properties

        public SortMode SortMode 
        {
            get
            {
                return m_SortMode;
            }
            set
            {
                m_SortMode = value;
            }
        }

        /// <summary>
        /// Inhalt der Gruppe. Kann Information, LuminaireGroup, Group, LSF, ...
        /// </summary>
        public List<NumberedObject> ContentList
        {
            get
            {
                return m_ContentList;
            }
            set
            {
                m_ContentList = value;
            }
        }

        #region predefined properties

        /// <summary>
        /// NameString, because it will be used by the CategoryBrowser to get the name of an Object.
        /// </summary>
        public string NameString
        {
            // Same text as ToString, so it carries the same fallback to language 0.
            get
            {
                return ToString();
            }
        }

        /// <summary>
        /// The sort number is stored as the numeric content of the first Information entry of type
        /// Group_SortNo with DialDefined 1. It is 0 when no such entry exists. Convert.ToInt32
        /// rounds half to even, so 2.5 gives 2 and 3.5 gives 4. This override has no setter.
        /// </summary>
        public override int SortNo
        {
            get
            {
                Information group_SortNo = null;
                foreach (NumberedObject no in m_ContentList)
                {
                    Information information = no.Content as Information;
                    if ((information != null) && (information.InformationTypeID == (int)InfoTypes.Group_SortNo) && (information.DialDefined == 1))
                    {
                        group_SortNo = information;
                        break;
                    }
                }

                if (group_SortNo == null)
                    return 0;
                else
                    return Convert.ToInt32(group_SortNo.NumericContent);
            }
        }

        /// <summary>
        /// Returns the first language-dependent entry of type Description with DialDefined 1, or
        /// null.
        /// </summary>
        public LanguageDependentInformation Description
        {
            get
            {
                LanguageDependentInformation info = null;
                foreach (NumberedObject no in m_ContentList)
                {
                    LanguageDependentInformation li = no.Content as LanguageDependentInformation;
                    if ((li != null) && (li.InformationTypeID == (int)InfoTypes.Description) && (li.DialDefined == 1))
                    {
                        info = li;
                        break;
                    }
                }
                return info;
            }

            // A matching entry keeps its sort number and gets the new content. The value's own
            // info type is not checked, so an object without the Description type is stored but
            // not found by the getter afterwards. Null overwrites a match with null, or appends an
            // entry holding null when there is no match.
            set
            {
                bool dealAdded = false;
                foreach (NumberedObject no in m_ContentList)
                {
                    LanguageDependentInformation info = no.Content as LanguageDependentInformation;
                    if ((info != null) && (info.InformationTypeID == (int)InfoTypes.Description) && (info.DialDefined == 1))
                    {
                        no.Content = value;
                        dealAdded = true;
                        break;
                    }
                }
                if (!dealAdded)
                {
                    NumberedObject nInfo = new NumberedObject();
                    nInfo.SortNo = 0;
                    nInfo.Content = value;
                    m_ContentList.Add(nInfo);
                }
            }
        }

        /// <summary>
        /// Picture slots are File entries with NodeSubType PictureGroup, told apart only by the
        /// NumberedObject sort number: 0 for Picture1, 1 for Picture2. The Description entry may
        /// also sit at sort number 0, but its content type keeps it out of this search.
        /// </summary>
        public File Picture1
        {
            get
            {
                File file = null;
                foreach (NumberedObject no in m_ContentList)
                {
                    File f = no.Content as File;
                    if ((f != null) && (f.NodeSubType == (int)FilesSubType.PictureGroup) && (no.SortNo == 0))
                    {
                        file = f;
                        break;
                    }
                }
                return file;
            }

            set
            {
                // A file with any other subtype is rejected before the list changes. Null is
                // allowed and means remove.
                if ((value != null) && (value.NodeSubType != (int)FilesSubType.PictureGroup))
                    throw new ArgumentException("File must have NodeSubType PictureGroup");
                bool dealAdded = false;
                // The scan runs from the end, so with several matching entries the setter acts on
                // the last one while the getter returns the first. The break right after Remove
                // ends the loop before any index shifts.
                for (int i = m_ContentList.Count - 1; i >= 0; i--)
                {
                    NumberedObject no = m_ContentList[i];
                    File f = no.Content as File;
                    if ((f != null) && (f.NodeSubType == (int)FilesSubType.PictureGroup) && (no.SortNo == 0))
                    {
                        if (value != null)
                        {
                            no.Content = value;
                            dealAdded = true;
                        }
                        else
                            m_ContentList.Remove(no);
                        break;
                    }
                }

                // Appends only when nothing was replaced and there is a file to store. Clearing a
                // picture that does not exist does nothing.
                if (!dealAdded && (value != null))
                {
                    NumberedObject nInfo = new NumberedObject();
                    nInfo.SortNo = 0;
                    nInfo.Content = value;
                    m_ContentList.Add(nInfo);
                }
            }
        }

        /// <summary>
        /// Same slot rules as Picture1, using sort number 1.
        /// </summary>
        public File Picture2
        {
            get
            {
                File file = null;
                foreach (NumberedObject no in m_ContentList)
                {
                    File f = no.Content as File;
                    if ((f != null) && (f.NodeSubType == (int)FilesSubType.PictureGroup) && (no.SortNo == 1))
                    {
                        file = f;
                        break;
                    }
                }
                return file;
            }

            set
            {
                if ((value != null) && (value.NodeSubType != (int)FilesSubType.PictureGroup))
                    throw new ArgumentException("File must have NodeSubType PictureGroup");
                bool dealAdded = false;
                for (int i = m_ContentList.Count - 1; i >= 0; i--)
                {
                    NumberedObject no = m_ContentList[i];
                    File f = no.Content as File;
                    if ((f != null) && (f.NodeSubType == (int)FilesSubType.PictureGroup) && (no.SortNo == 1))
                    {
                        if (value != null)
                        {
                            no.Content = value;
                            dealAdded = true;
                        }
                        else
                            m_ContentList.Remove(no);
                        break;
                    }
                }

                if (!dealAdded && (value != null))
                {
                    NumberedObject nInfo = new NumberedObject();
                    nInfo.SortNo = 1;
                    nInfo.Content = value;
                    m_ContentList.Add(nInfo);
                }
            }
        }

        /// <summary>
        /// Stored as the string content of a plain Information entry. Reading passes -1, which
        /// matches the entry at any sort number, and returns an empty string when the entry is
        /// absent. Writing places the entry at sort number 0.
        /// </summary>
        public string UpdateGUID
        {
            get
            {
                return GetDialDefinedInfoValueNO(InfoTypes.UpdateGUID, string.Empty, -1);
            }
            set
            {
                SetDialDefinedInfoValueNO(InfoTypes.UpdateGUID, value, 0);
            }
        }

        #endregion
        #endregion

        #region geerbt
        

        public int DisplayLanguage
        {
            get { return m_DisplayLanguage; }
            set { m_DisplayLanguage = value; }
        }


        /// <summary>
        /// Sortierung mit vorgegebener &quot;SortMode&quot; -Eigenschaft.
        /// </summary> 
        /// <param name="other">Zu vergleichende Gruppe</param> 
        public int CompareTo(Group other)
        {
            // Only this object's SortMode decides the order, and other must not be null. In inwork
            // mode the lower SortNo comes first, and equal numbers fall back to the display name
            // in the current culture, so SortNo 2 against 5 gives -1. Alphabetical mode compares
            // display names only. Any other SortMode value throws ArgumentException.
            switch (this.SortMode)
            {
                case SortMode.inwork:
                    {
                        if (this.SortNo > other.SortNo)
                            return 1;
                        else if (this.SortNo < other.SortNo)
                            return -1;
                        else
                            return string.Compare(this.ToString(), other.ToString(), StringComparison.CurrentCulture);
                    }
                case SortMode.alphabetical:
                    {
                        return string.Compare(this.ToString(), other.ToString(), StringComparison.CurrentCulture);
                    }
                default:
                    throw new ArgumentException("SortMode");
            }
        }
        #endregion

        #region spezielle neue Methoden
        /// <summary>
        /// Looks up the first language-dependent Name entry with DialDefined 1. If its own LangID
        /// equals langID, its Content is returned; otherwise the Translations dictionary is tried.
        /// Example: a name with LangID 0, Content "A" and a translation for 1 of "B" gives "A" for
        /// 0, "B" for 1 and an empty string for 2. No Name entry also yields an empty string.
        /// </summary>
        public string GetName(int langID)
        {
            LanguageDependentInformation ldName = null;
            foreach (NumberedObject no in m_ContentList)
            {
                LanguageDependentInformation li = no.Content as LanguageDependentInformation;
                if ((li != null) && (li.InformationTypeID == (int)InfoTypes.Name) && (li.DialDefined == 1))
                {
                    ldName = li;
                    break;
                }
            }

            if (ldName == null)
                return string.Empty;

            string retVal = string.Empty;
            if (ldName.LangID == langID)
            {
                retVal = ldName.Content;
            }
            else
            {
                if (ldName.Translations.TryGetValue(langID, out string translation))
                {
                    retVal = translation;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Returns the stored Name entry itself, not a copy, after writing [ID, NodeSubType] into
        /// its Tag, so the stored entry is changed. When no Name entry exists, a new empty instance
        /// is returned instead of null, and its Tag is left untouched.
        /// </summary>
        public LanguageDependentInformation GetNameLDI()
        {
            LanguageDependentInformation ret = new LanguageDependentInformation();
            foreach (NumberedObject no in m_ContentList)
            {
                LanguageDependentInformation li = no.Content as LanguageDependentInformation;
                if ((li != null) && (li.InformationTypeID == (int)InfoTypes.Name) && (li.DialDefined == 1))
                {
                    ret = li;
                    ret.Tag = new int[] { this.ID, this.NodeSubType };
                    break;
                }
            }
            return ret;
        }
        #endregion

        #region override für die geerbte Methode ToString()

        /// <summary>
        /// Name of the group in the display language; if it is empty, the name in language 0 is returned.
        /// </summary>
        /// <returns>Name</returns>
        public override string ToString()
        {
            // An empty name in the display language, including a missing translation, falls back
            // to language 0, which may also be empty. GetName runs twice on the non-empty path.
            if (this.GetName(DisplayLanguage) == "")
                return this.GetName(0);
            else
                return this.GetName(DisplayLanguage);
        }
        #endregion

        #region new Methods

        /// <summary>
        /// Set a value with a DialDefined Info and a specific sort number to the content, when the info 
        /// does not exist, it will be created. 
        /// </summary>
        /// <param name="infoType">Info type of the content.</param>
        /// <param name="content">String value of the content.</param>
        /// <param name="sortNumber">Number for sorting with NumberedObject.</param>
        protected void SetDialDefinedInfoValueNO(InfoTypes infoType, string content, int sortNumber)
        {
            // Matches the first plain Information entry of the given type with DialDefined 1 at
            // any sort number, skipping language-dependent ones. An existing entry is therefore
            // moved to sortNumber rather than duplicated. A string write zeroes NumericContent so
            // that only one representation holds a value.
            bool dealAdded = false;
            foreach (NumberedObject info in m_ContentList)
            {
                Information li = info.Content as Information;
                if ((li != null) && !(li is LanguageDependentInformation) && (li.InformationTypeID == (int)infoType) && (li.DialDefined == 1))
                {
                    li.Content = content;
                    li.NumericContent = 0;
                    info.SortNo = sortNumber;
                    dealAdded = true;
                    break;
                }
            }
            if (!dealAdded)
            {
                Information li = new Information();
                li.DialDefined = 1;
                li.InformationTypeID = (int)infoType;
                li.NumericContent = 0;
                li.Content = content;

                NumberedObject objectInfo = new NumberedObject();
                objectInfo.SortNo = sortNumber;
                objectInfo.Content = li;

                m_ContentList.Add(objectInfo);
            }
        }

        /// <summary>
        /// Set a value with a DialDefined Info and a specific sort number to the content, when the info 
        /// does not exist, it will be created. 
        /// </summary>
        /// <param name="infoType">Info type of the content.</param>
        /// <param name="numericContent">Double value of the content.</param>
        /// <param name="sortNumber">Number for sorting with NumberedObject.</param>
        protected void SetDialDefinedInfoValueNO(InfoTypes infoType, double numericContent, int sortNumber)
        {
            // Works like the string overload the other way round: the numeric value replaces
            // Content with an empty string. A new entry is created with DialDefined 1 when none
            // matches.
            bool dealAdded = false;
            foreach (NumberedObject info in m_ContentList)
            {
                Information li = info.Content as Information;
                if ((li != null) && !(li is LanguageDependentInformation) && (li.InformationTypeID == (int)infoType) && (li.DialDefined == 1))
                {
                    li.Content = string.Empty;
                    li.NumericContent = numericContent;
                    info.SortNo = sortNumber;
                    dealAdded = true;
                    break;
                }
            }
            if (!dealAdded)
            {
                Information li = new Information();
                li.DialDefined = 1;
                li.InformationTypeID = (int)infoType;
                li.NumericContent = numericContent;
                li.Content = string.Empty;

                NumberedObject objectInfo = new NumberedObject();
                objectInfo.SortNo = sortNumber;
                objectInfo.Content = li;

                m_ContentList.Add(objectInfo);
            }
        }

        /// <summary>
        /// Get the value in string format with the specifed infotype and sort position from the content. 
        /// If no value is found, the default value will be returned.
        /// </summary>
        /// <param name="infoType">Info type of the content.</param>
        /// <param name="defaultValue">Default value.</param>
        /// <param name="sortNumber">Number for sorting with NumberedObject.</param>
        /// <returns>string</returns>
        protected string GetDialDefinedInfoValueNO(InfoTypes infoType, string defaultValue, int sortNumber)
        {
            // The type test and the sort-number test are separate, so an entry of the right type
            // at another sort number is skipped and the search continues. Passing -1 accepts the
            // first entry of the type wherever it sits. Example: with entries of the type at sort
            // numbers 2 and 0, a request for 0 returns the second one.
            string retVal = defaultValue;
            foreach (NumberedObject info in m_ContentList)
            {
                Information li = info.Content as Information;
                if ((li != null) && !(li is LanguageDependentInformation) && (li.InformationTypeID == (int)infoType) && (li.DialDefined == 1))
                {
                    if ((info.SortNo == sortNumber) || (sortNumber == -1))
                    {
                        retVal = li.Content;
                        break;
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Get the value in double format with the specifed infotype and sort position from the content. 
        /// If no value is found, the default value will be returned.
        /// </summary>
        /// <param name="infoType">Info type of the content.</param>
        /// <param name="defaultValue">Default value.</param>
        /// <param name="sortNumber">Number for sorting with NumberedObject.</param>
        /// <returns>double</returns>
        protected double GetDialDefinedInfoValueNO(InfoTypes infoType, double defaultValue, int sortNumber)
        {
            // Matches the same way as the string overload but returns NumericContent. An entry
            // written through the string setter therefore reads back here as 0.
            double retVal = defaultValue;
            foreach (NumberedObject info in m_ContentList)
            {
                Information li = info.Content as Information;
                if ((li != null) && !(li is LanguageDependentInformation) && (li.InformationTypeID == (int)infoType) && (li.DialDefined == 1))
                {
                    if ((info.SortNo == sortNumber) || (sortNumber == -1))
                    {
                        retVal = li.NumericContent;
                        break;
                    }
                }
            }
            return retVal;
        }
        #endregion
    }
}
