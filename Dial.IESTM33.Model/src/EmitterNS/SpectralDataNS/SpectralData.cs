/*
 * Two spectral containers for XML. AngularSpectral follows the optional-count pattern: four
 * nullable counts and an IntData list, each omitted when null or empty. EmitterSpectral has no
 * ShouldSerialize methods, so its wavelength count is always written, as 0 when unset, and its
 * power data list is always written while it is non-null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Dial.IESTM33.Model.IESTM.EmitterNS.SpectralDataNS
{
    #region AngularSpectral
    
    public class AngularSpectral
    {
		
		private int? _numberMeasured;
		private int? _numberHorz;
		private int? _numberVert;
		private int? _numberWavelength;
		private List<Dial.IESTM33.Model.IESTM.Utility.IntData> _intData;
		
		public AngularSpectral()
		{
            _intData = new List<Dial.IESTM33.Model.IESTM.Utility.IntData>();
		}
		
		public bool ShouldSerializeNumberMeasured()
		{
		   return this.NumberMeasured.HasValue;
		}
		public int? NumberMeasured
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
		
		public bool ShouldSerializeNumberHorz()
		{
		   return this.NumberHorz.HasValue;
		}
		public int? NumberHorz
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
		
		public bool ShouldSerializeNumberVert()
		{
		   return this.NumberVert.HasValue;
		}
		public int? NumberVert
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
		
		/// <summary>
		/// A null NumberWavelength is left out here, unlike in EmitterSpectral, where it is a plain
		/// int.
		/// </summary>
		public bool ShouldSerializeNumberWavelength()
		{
		   return this.NumberWavelength.HasValue;
		}
		public int? NumberWavelength
		{
			get
			{
				return this._numberWavelength;
			}
			set
			{
				this._numberWavelength = value;
			}
		}
		
		public bool ShouldSerializeIntData()
		{
		   return this.IntData.Any();
		}
		[XmlElement(typeof(Dial.IESTM33.Model.IESTM.Utility.IntData),ElementName="IntData")]
		public List<Dial.IESTM33.Model.IESTM.Utility.IntData> IntData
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
    
    #region EmitterSpectral
    
    public class EmitterSpectral
    {
		
		/// <summary>
		/// Typed as object, so XmlSerializer writes the runtime type in an xsi:type attribute, and
		/// a null name writes no element.
		/// </summary>
		private object _emitterName;
		private int _numberWavelength;
		private List<Dial.IESTM33.Model.IESTM.Utility.PwrDataType> _pwrData;
		
		/// <summary>
		/// The list starts empty, so a new object writes an empty PwrData element.
		/// </summary>
		public EmitterSpectral()
		{
            _pwrData = new List<Dial.IESTM33.Model.IESTM.Utility.PwrDataType>();
		}
		
		public object EmitterName
		{
			get
			{
				return this._emitterName;
			}
			set
			{
				this._emitterName = value;
			}
		}
		
		public int NumberWavelength
		{
			get
			{
				return this._numberWavelength;
			}
			set
			{
				this._numberWavelength = value;
			}
		}
		
		/// <summary>
		/// With no XmlElement attribute, this list is written inside a PwrData wrapper element,
		/// unlike the bare repeated IntData elements in the other classes.
		/// </summary>
		public List<Dial.IESTM33.Model.IESTM.Utility.PwrDataType> PwrData
		{
			get
			{
				return this._pwrData;
			}
			set
			{
				this._pwrData = value;
			}
		}
    }
    
    #endregion
}
