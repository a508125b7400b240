/*
 * Groups several modifications and applies them to one article in list order. Each modification is
 * checked against the article first and then depth-first against its sub-nodes. It changes only
 * the first node whose ID equals its ReferenceNodeId.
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
	/// A ModificationCombi can hold a collection of Modifications, which are changing
	/// nodes of the article for which they are used.
	/// </summary>
	[Serializable]
	public class ModificationCombi : BasicFilesObject, ICloneable
	{
		#region Members
		/// <summary>
		/// Starts empty; ModifyArticle applies the entries in this list order.
		/// </summary>
		private List<Modification> _modifications = new List<Modification>();
		#endregion

		#region c'tr.

		public ModificationCombi()
		{
			this.NodeType = (int)StructureEnums.NodeTypes.ModificationCombi;
			this.NodeSubType = (int)StructureEnums.NodeSubTypesModificationCombi.Default;
		}
		#endregion

		#region Mutators
		
		public List<Modification> Modifications
		{
			get { return _modifications; }
			set { _modifications = value; }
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

		/// <summary>
		/// Same depth-first search as in Modification, but it takes the modification as an argument
		/// and calls its internal ModifyObject on the first node whose ID matches.
		/// </summary>
		private bool ModifySubNodes(BasicObject node, Modification mod)
		{
			List<BasicObject> subNodeList = node.GetSubNodes().Cast<BasicObject>().ToList();
			foreach (BasicObject basicObject in subNodeList)
			{
				if (mod.ReferenceNodeId == basicObject.ID)
				{
					mod.ModifyObject(basicObject);
					return true;
				}
				else
				{
					if (ModifySubNodes(basicObject, mod))
					{
						return true;
					}
				}
			}
			return false;
		}

		public void ModifyArticle(Article article)
		{
			// Order matters: when two modifications set the same info type on the same node, the
			// later one in the list assigns last, so its entry remains.
			foreach (Modification mod in _modifications)
			{
				if (mod.ReferenceNodeId == article.ID)
				{
					mod.ModifyObject(article);
				}
				else
				{
					ModifySubNodes(article, mod);
				}
			}
		}
		#endregion
	}
}
