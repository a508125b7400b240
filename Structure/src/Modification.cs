/*
 * Applies one modification to a target node inside an article or lamp tree. The node to change is
 * found by ReferenceNodeId: the root is checked first, then the search goes depth-first through
 * the sub-nodes. The modification's own files, infos and language-dependent infos then overwrite
 * the target's entries that have the same keys. Files with no counterpart are appended, but infos
 * and LDIs with no counterpart are dropped. Lamp data may only be attached when the subtype is
 * Lamp.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using StructureEnums;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

namespace Structure
{
	/// <summary>
	/// A Modification is not an own Node, but lays one layer outside on or multiple objects.
	/// The Modification is defined by the ID of the node, in which the change shall be done.
	/// The actual changed settings are saved by using an “external” Infotype, DialDefinedInfoType
	/// or LDI on the "sub-node". Such external information types must have the same type ID as
	/// the original entry.
	/// </summary>
	[Serializable]
	public class Modification : BasicFilesObject, ICloneable
	{
		#region c'tr.

		public Modification()
		{
			NodeType = (int)StructureEnums.NodeTypes.Modification;
			NodeSubType = (int)StructureEnums.NodeSubTypesModification.Default;
		}

		#endregion

		#region Node IDs

		public int ReferenceNodeId
		{
			// Stored as a dial-defined numeric info and read back with a -1.0 default. A stored 42
			// comes back as 42.0 and is cast to 42.
			get { return (int)GetDialDefinedInfoValue(InfoTypes.ReferenceNodeID, -1.0); }
			set { SetDialDefinedInfoValue(InfoTypes.ReferenceNodeID, value); }
		}
		#endregion

		#region Photometry flag

		
		public bool PhotometryIncomplete
		{
			// Stored as 1 or 0, and any nonzero value reads as true.
			get { return ((int)GetDialDefinedInfoValue(InfoTypes.PhotometricCalculationIncomplete, 0) != 0); }
			set { SetDialDefinedInfoValue(InfoTypes.PhotometricCalculationIncomplete, (value?1:0)); }
		}

		#endregion

		#region Filterspektrum flag

		
		public bool ApplyFilterSpectrum
		{
			get { return ((int)GetDialDefinedInfoValue(InfoTypes.ApplyFilterSpectrum, 0) != 0); }
			set { SetDialDefinedInfoValue(InfoTypes.ApplyFilterSpectrum, (value ? 1 : 0)); }
		}

		#endregion

		#region Lamp Data Object
		private LampDataObj _lampData = null;

		public LampDataObj LampData
		{
			get
			{
				// The getter throws only if data is present on a non-lamp subtype; when no data is
				// set it returns null for any subtype.
				if (_lampData != null && (int) NodeSubType != (int) NodeSubTypesModification.Lamp)
				{
					throw new InvalidOperationException("Modification needs to be a lamp modification");
				}
				return _lampData; 
			}
			set 
			{
				// The setter throws for any non-lamp subtype, even when assigning null, so
				// NodeSubType must be set to Lamp first.
				if ((int) NodeSubType != (int) NodeSubTypesModification.Lamp)
				{
					throw new InvalidOperationException("Modification needs to be a lamp modification");
				}
				_lampData = value; 
			}
		}
		#endregion

		#region clone method

		[Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called", DiagnosticId = "SYSLIB0011", UrlFormat = "https://aka.ms/dotnet-warnings/SYSLIB0011")]
		public object Clone()
		{
			object obj;
			using (MemoryStream ms = new MemoryStream())
			{
				IFormatter formatter = new BinaryFormatter();
				formatter.Serialize(ms, this);
				ms.Position = 0;
				obj = formatter.Deserialize(ms);
				ms.Close();
			}
			return obj;
		}
		#endregion

		#region Modify

		private void ModifyFilesObject(BasicFilesObject obj)
		{
			// Matches each own file against the target's files on language, category, subtype and
			// internal name. Every match is overwritten, and the file is appended only if nothing
			// matched.
			for (int i = 0; i < m_Files.Count; ++i)
			{
				bool contains = false;
				for (int j = 0; j < obj.Files.Count; ++j )
				{
					if (m_Files[i].LanguageID == obj.Files[j].LanguageID &&
						m_Files[i].FileCategory == obj.Files[j].FileCategory &&
						m_Files[i].NodeSubType == obj.Files[j].NodeSubType &&
						m_Files[i].InternalName == obj.Files[j].InternalName)
					{
						obj.Files[j]=m_Files[i];
						contains = true;
					}
				}
				if (contains == false)
				{
					obj.Files.Add(m_Files[i]);
				}
			}
		}

        internal void ModifyObject(BasicObject obj)
		{
			if (obj is BasicFilesObject)
			{
				ModifyFilesObject((BasicFilesObject)obj);
			}

			// Infos are replaced only where DialDefined and InformationTypeID both match. An info
			// with no counterpart in the target is not added.
			for (int i = 0; i < m_Infos.Count; ++i)
			{
				for (int j = 0; j < obj.Infos.Count; ++j)
				{
					if (m_Infos[i].DialDefined == obj.Infos[j].DialDefined &&
						m_Infos[i].InformationTypeID == obj.Infos[j].InformationTypeID)
					{
						obj.Infos[j] = m_Infos[i];
					}
				}
			}

			for (int i = 0; i < m_LangDepInfos.Count; ++i)
			{
				for (int j = 0; j < obj.LangDepInfos.Count; ++j)
				{
					if (m_LangDepInfos[i].DialDefined == obj.LangDepInfos[j].DialDefined &&
						m_LangDepInfos[i].InformationTypeID == obj.LangDepInfos[j].InformationTypeID)
					{
						obj.LangDepInfos[j] = m_LangDepInfos[i];
					}
				}
			}
		}

		private bool ModifySubNodes(BasicObject node)
		{
			// Depth-first search for the node with ReferenceNodeId. It returns true at the first
			// hit, so only that one node is modified.
			List<BasicObject> subNodeList = node.GetSubNodes().Cast<BasicObject>().ToList();
			foreach (BasicObject basicObject in subNodeList)
			{
				if (ReferenceNodeId == basicObject.ID)
				{
					ModifyObject(basicObject);
					return true;
				}
				else
				{
					if (ModifySubNodes(basicObject))
					{
						return true;
					}
				}
			}
			return false;
		}

		public void ModifyArticle(Article article)
		{
			// The article itself is checked before its sub-nodes.
			if (ReferenceNodeId == article.ID)
			{
				ModifyObject(article);
			}
			else
			{
				ModifySubNodes(article);
			}
		}

		public void ModifyLamp(LampGeometry lamp)
		{
			if (ReferenceNodeId == lamp.ID)
			{
				ModifyObject(lamp);
			}
			else
			{
				ModifySubNodes(lamp);
			}
		}

		#endregion
	}
}
