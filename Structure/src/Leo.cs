/*
 * Holds one light-emitting object: a primary lamp data and filter, optional alternatives for each,
 * the photometric geometry of its emitting surface and a geometry combination id. Copies are made
 * by serializing the whole object graph into memory and reading it back, so everything it
 * references must be serializable. Instances order by the SortNo of their emitting surface, so a
 * List<LEO> can be sorted with its default comparer.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

namespace Structure
{
	#region LEO

	/// <summary>
	/// Hold the LEO information, which is:
	/// 1) LampData (FileInfo or Data) and pos+orientation
	/// 2) Filter (for colour modification, FileInfo or Data) and pos+orientation
	/// </summary>
	[Serializable]
	public class LEO : ICloneable, IComparable<LEO>
	{
		private List<LampData> m_LampDataOptionals = new List<LampData>();
		public List<LampData> LampDataOptionals
		{
			get { return m_LampDataOptionals; }
            set { m_LampDataOptionals = value; }
		}

		private List<Filter> m_FilterOptionals = new List<Filter>();
		public List<Filter> FilterOptionals
		{
			get { return m_FilterOptionals; }
			set { m_FilterOptionals = value; }
		}

		private PhotometricGeometry m_LES = new PhotometricGeometry();
		public PhotometricGeometry LightEmittingSurface
		{
			get { return m_LES; }
			set { m_LES = value; }
		}

		/// <summary>
		/// Starts at -1 and stays there until a caller assigns an id.
		/// </summary>
		private int m_GeoCombiID = -1;
		public int GeoCombiID
		{
			get { return m_GeoCombiID; }
			set { m_GeoCombiID = value; }
		}

		private LampData m_LampData = null;
		public LampData LampData
		{
			get { return m_LampData; }
			set { m_LampData = value; }
		}

		private Filter m_Filter = null;
		public Filter Filter
		{
			get { return m_Filter; }
			set { m_Filter = value; }
		}

		#region ICloneable Members

		[Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called", DiagnosticId = "SYSLIB0011", UrlFormat = "https://aka.ms/dotnet-warnings/SYSLIB0011")]
		public object Clone()
		{
			// Serializes this object into a memory stream, rewinds to the start and deserializes
			// it, which returns a new object graph separate from the original.
			MemoryStream ms = new MemoryStream();
			IFormatter formatter = new BinaryFormatter();
			formatter.Serialize(ms, this);
			ms.Position = 0;
			object obj = formatter.Deserialize(ms);
			ms.Close();
			return obj;
		}
		#endregion

		#region IComparable<LEO> Members

		/// <summary>
		/// Compares by LightEmittingSurface.SortNo, so SortNo 3 against 5 gives a negative result.
		/// If other or either surface is null, the exception is caught and 0 is returned, so such
		/// items count as equal.
		/// </summary>
		public int CompareTo(LEO other)
		{
			int actualResult;
			try
			{
				actualResult = LightEmittingSurface.SortNo;
				actualResult = actualResult.CompareTo( other.LightEmittingSurface.SortNo );
			}
			catch
			{
				actualResult = 0;
			}
			return actualResult;
		}

		#endregion
	}

	#endregion
}
