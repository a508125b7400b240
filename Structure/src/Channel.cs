/*
 * Channel node that holds a list of geometries and keeps its internal name and display names as
 * dial-defined infos. Lamp and Equipment are typed views over that one list. Each getter returns
 * the first geometry of its type, and each setter replaces that slot in place or appends when none
 * exists. CompareTo orders channels by SortNo.
 */
using System;
using System.Collections.Generic;

using StructureEnums;

namespace Structure
{
    [Serializable]
    public class Channel : BasicFilesObject, IComparable<Channel>
    {
        private List<Geometry> m_Geometries = new List<Geometry>();

        public Channel()
        {
            // Every channel is given the Channel node type when it is constructed.
            NodeType = (int)NodeTypes.Channel;
        }

        public List<Geometry> Geometries { get => m_Geometries; set => m_Geometries = value; }

        /// <summary>
        /// Gets or sets the Internal Name of the Channel
        /// </summary>
        public string InternalName
        {
            get => GetDialDefinedInfoValue(InfoTypes.ChannelInternalName, string.Empty);
            set => SetDialDefinedInfoValue(InfoTypes.ChannelInternalName, value);
        }

        /// <summary>
        /// Gets or sets the geometry inside the channel that is of type LampGeometry
        /// </summary>
        public LampGeometry Lamp
        {
            get
            {
                // Returns the first LampGeometry in list order; null entries never match the type
                // pattern.
                foreach (Geometry geo in m_Geometries)
                {
                    if (geo is LampGeometry lamp)
                    {
                        return lamp;
                    }
                }

                return null;
            }
            set
            {
                // Replacing in place keeps the lamp at its list position. Assigning null writes
                // null into that slot, so the getter then finds no lamp and the next assignment
                // appends instead of replacing.
                bool replaced = false;
                for (int i = 0; i < m_Geometries.Count; i++)
                {
                    if (m_Geometries[i] != null && m_Geometries[i] is LampGeometry)
                    {
                        m_Geometries[i] = value;
                        replaced = true;
                        break;
                    }
                }

                if (replaced == false)
                {
                    m_Geometries ??= new List<Geometry>();

                    m_Geometries.Add(value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the geometry inside the channel that is of type Equipment.
        /// </summary>
        public Equipment Equipment
        {
            get
            {
                foreach (Geometry geo in m_Geometries)
                {
                    if (geo != null && geo is Equipment equipment)
                    {
                        return equipment;
                    }
                }

                return null;
            }
            set
            {
                // Uses the same replace-or-append rule as Lamp, matched on Equipment instead of
                // LampGeometry.
                bool replaced = false;
                for (int i = 0; i < m_Geometries.Count; i++)
                {
                    if (m_Geometries[i] != null && m_Geometries[i] is Equipment)
                    {
                        m_Geometries[i] = value;
                        replaced = true;
                        break;
                    }
                }

                if (replaced == false)
                {
                    m_Geometries ??= new List<Geometry>();

                    m_Geometries.Add(value);
                }
            }
        }

        #region Interface

        /// <inheritdoc />
        public int CompareTo(Channel other)
        {
            // A null other throws inside the try and is caught, so it compares as equal (0)
            // instead of failing.
            int ret;
            try
            {
                ret = SortNo;
                ret = ret.CompareTo(other.SortNo);
            }
            catch (Exception)
            {
                ret = 0;
            }

            return ret;
        }

        #endregion

        #region Accessors

        public void SetDisplayName(int langID, string name)
        {
            SetDialDefinedLDIString(LanguageDependentInfoTypes.ChannelDispName, langID, name);
        }

        public string GetDisplayName(int langID)
        {
            // Returns only the exact language or its translation; otherwise the result is
            // string.Empty.
            return GetDialDefinedLDIString(LanguageDependentInfoTypes.ChannelDispName, langID);
        }
        #endregion
    }
}
