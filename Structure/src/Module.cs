/*
 * A geometry node that holds sub-geometries and a channel list in priority order, plus a stored
 * total load and a dial-defined language-dependent name. The constructor sets only the node type.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using StructureEnums;

namespace Structure
{
	#region Module

	/// <summary>
	/// Can hold different "shapes" and "channels"
	/// </summary>
	[Serializable]
	public class Module : Geometry
	{
		#region c'Tor

		public Module()
		{
			NodeType = (int)StructureEnums.NodeTypes.Module;
		}
		#endregion

		#region Members

		private List<Geometry> m_Geometries = new List<Geometry>();
		public List<Geometry> Geometries
		{
			get { return m_Geometries; }
			set { m_Geometries = value; }
		}

		private List<Channel> m_Channels = new List<Channel>();
		/// <summary>
		/// List of Channels in priority order
		/// </summary>
		public List<Channel> Channels
		{
			get { return m_Channels; }
			set { m_Channels = value; }
		}

        // For this module this sums all the channel.Load values
        public double TotalLoad
        {
            get
            {
                // Returns the stored dial-defined value, with 0.0 as the default. Nothing here
                // recomputes it from Channels, so code that changes channel loads must also update
                // this value.
                return GetDialDefinedInfoValue(InfoTypes.TotalLoad, 0.0);
            }
            set { SetDialDefinedInfoValue(InfoTypes.TotalLoad, value); }
        }

        public LanguageDependentInformation Name
        {
            get 
            {
                return GetDialDefinedLDI(LanguageDependentInfoTypes.Name);
            }
            set 
            {
                // Only a non-null LDI of type Name with DialDefined equal to 1 is accepted.
                // Anything else throws ArgumentException and leaves the stored name unchanged.
                if (value != null && (int)value.InformationTypeID == (int)LanguageDependentInfoTypes.Name && value.DialDefined == 1)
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
        /// Reads the per-language string of the same Name LDI that the Name property exposes.
        /// </summary>
        public string GetName(int langID)
        {
            return GetDialDefinedLDIString(LanguageDependentInfoTypes.Name, langID);
        }

        public void SetName(int langID, string name)
        {
            SetDialDefinedLDIString(LanguageDependentInfoTypes.Name, langID, name);
        }
		#endregion
	}
	#endregion
}
