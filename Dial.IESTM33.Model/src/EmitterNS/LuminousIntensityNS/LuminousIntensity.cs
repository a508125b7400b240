/*
 * Holds luminous intensity data for XML: an absolute-photometry flag, three counts and a list of
 * IntData entries written as repeated IntData elements. Unlike the photon and radiant intensity
 * classes, the counts here are plain ints with no ShouldSerialize methods, so each one is always
 * written and is 0 when never set.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Dial.IESTM33.Model.IESTM.Utility;

namespace Dial.IESTM33.Model.IESTM.EmitterNS.LuminousIntensityNS
{
    #region LuminousIntensity
    
    public class LuminousIntensity
    {
		private bool _absolutePhotometry;
		private int _numberMeasured;
		private int _numberHorz;
		private int _numberVert;
		private List<IntData> _intData;
		
		/// <summary>
		/// The list starts empty, and an empty list writes no IntData elements.
		/// </summary>
		public LuminousIntensity()
		{
            _intData = new List<IntData>();
		}
		
		public bool AbsolutePhotometry
		{
			get
			{
				return this._absolutePhotometry;
			}
			set
			{
				this._absolutePhotometry = value;
			}
		}
		
		public int NumberMeasured
		{
			get
			{
				return this._numberMeasured;
			}
			set
			{
				this._numberMeasured = value;
			}
		}
		
		public int NumberHorz
		{
			get
			{
				return this._numberHorz;
			}
			set
			{
				this._numberHorz = value;
			}
		}
		
		public int NumberVert
		{
			get
			{
				return this._numberVert;
			}
			set
			{
				this._numberVert = value;
			}
		}
		[XmlElement(typeof(IntData),ElementName="IntData")]
		public List<IntData> IntData
		{
			get
			{
				return this._intData;
			}
			set
			{
				this._intData = value;
			}
		}
    }
    
    #endregion
}
