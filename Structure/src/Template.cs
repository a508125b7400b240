/*
 * Represents a template node that holds a list of child nodes and an internal name. The name is
 * kept in the inherited info list as a dial-defined entry of information type 19, and templates
 * sort by it.
 */
using StructureEnums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Structure
{
    public class Template : BasicObject, IComparable<Template>
    {
        #region Member
        private List<Node> m_SubNodes = new List<Node>();
        #endregion

        #region Constructor

        public Template()
        {
            NodeType = (int)NodeTypes.Template;
        }

        #endregion

        #region Properties

        public List<Node> SubNodes
        {
            get { return m_SubNodes; }
            set { m_SubNodes = value; }
        }

        public string InternalName
        {
            get
            {
                string result = string.Empty;
                // Returns the content of the first matching entry, or an empty string when there
                // is none.
                foreach (var info in m_Infos.Where(info => info.InformationTypeID == 19 && info.DialDefined == 1))
                {
                    result = info.Content;
                    break;
                }
                return result;
            }
            set
            {
                var template = new Information();
                var foundOne = false;
                // Only the first matching entry is updated. If none exists, a new entry with ID -1
                // is appended, so the getter finds it next time.
                foreach (var info in m_Infos.Where(info => info.InformationTypeID == 19 && info.DialDefined == 1))
                {
                    info.Content = value;
                    foundOne = true;
                    break;
                }

                if (foundOne)
                    return;
                
                template.Content = value;
                template.ID = -1;
                template.DialDefined = 1;
                template.InformationTypeID = 19;
                m_Infos.Add(template);
            }
        }
        #endregion

        public int CompareTo(Template other)
        {
            // A null argument sorts before this template. Otherwise names are compared
            // culture-sensitively, and a template without a name entry compares as an empty
            // string.
            if (other == null)
                return 1;

            return string.Compare(InternalName, other.InternalName, StringComparison.CurrentCulture);
        }
    }
}
