using System;
using System.Collections.Generic;
using StructureEnums;

namespace Structure
{
    /// <summary>
    /// A LUMsearch application node. Like a group, its infos, LDIs and files sit in ContentList
    /// with their sort numbers; the properties below are views on that list.
    /// </summary>
    [Serializable]
    public class LUMsearchApplication : BasicObject
    {
        public List<NumberedObject> ContentList { get; set; } = new List<NumberedObject>();

        /// <summary>
        /// The name LDI (type LS_Application); a new empty one when there is none.
        /// </summary>
        public LanguageDependentInformation GetNameLDI()
        {
            return FindLdi((int)InformationTyp.LS_Application) ?? new LanguageDependentInformation();
        }

        public string NameString => GetNameLDI().Content;

        public LanguageDependentInformation Description => FindLdi((int)LanguageDependentInfoTypes.Description);

        /// <summary>
        /// The first file in ContentList, or null.
        /// </summary>
        public File Picture
        {
            get
            {
                foreach (NumberedObject no in ContentList)
                {
                    if (no.Content is File file)
                    {
                        return file;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Kept in a dial-defined info of type UpdateGUID; empty when there is none. Setting
        /// adds the info with sort number 0 when it is missing.
        /// </summary>
        public string UpdateGUID
        {
            get => FindUpdateGuidInfo()?.Content ?? string.Empty;
            set
            {
                Information info = FindUpdateGuidInfo();
                if (info != null)
                {
                    info.Content = value;
                    return;
                }

                info = new Information(value) { DialDefined = 1, InformationTypeID = (int)InformationType.UpdateGUID };
                ContentList.Add(new NumberedObject { Content = info, SortNo = 0 });
            }
        }

        private LanguageDependentInformation FindLdi(int typeID)
        {
            foreach (NumberedObject no in ContentList)
            {
                if (no.Content is LanguageDependentInformation ldi && ldi.InformationTypeID == typeID && ldi.DialDefined == 1)
                {
                    return ldi;
                }
            }

            return null;
        }

        private Information FindUpdateGuidInfo()
        {
            foreach (NumberedObject no in ContentList)
            {
                if (no.Content is Information info && !(info is LanguageDependentInformation)
                    && info.InformationTypeID == (int)InformationType.UpdateGUID && info.DialDefined == 1)
                {
                    return info;
                }
            }

            return null;
        }
    }
}
