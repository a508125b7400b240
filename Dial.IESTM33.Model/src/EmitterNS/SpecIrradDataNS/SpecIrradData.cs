/*
 * Models spectral irradiance on a plane for XML. SpecIrradSpecIrradPlaneData holds an optional
 * plane normal, optional measured and wavelength counts and a list of SIrrad points. Each SIrrad
 * carries five decimals (x, y, z, w and Value) and has no ShouldSerialize checks, so all five are
 * always written. The container's checks drop an unset normal, null counts and an empty point list
 * from the output.
 */
using Dial.IESTM33.Model.IESTM.Utility;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Dial.IESTM33.Model.IESTM.EmitterNS.SpecIrradDataNS
{
    #region SpecIrradSpecIrradPlaneData
    
    public class SpecIrradSpecIrradPlaneData
    {
		
		private PlaneNormalType _planeNormal;
		private int? _numberMeasured;
		private int? _numberWavelength;
		private List<SIrrandNS.SIrrad> _sIrrad;
		
		public SpecIrradSpecIrradPlaneData()
		{
            // Both objects are created up front because the serialization checks call Any() on the
            // list and methods on the normal.
            _sIrrad = new List<SIrrandNS.SIrrad>();
            _planeNormal = new PlaneNormalType();
        }
		
		public bool ShouldSerializePlaneNormal()
		{
		   return PlaneNormal.ShouldSerializeValue() || PlaneNormal.ShouldSerializex() || PlaneNormal.ShouldSerializey()  || PlaneNormal.ShouldSerializez();
		}
		public PlaneNormalType PlaneNormal
		{
			get
			{
				return this._planeNormal;
			}
			set
			{
				this._planeNormal = value;
			}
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
		
		/// <summary>
		/// Like NumberMeasured, this is written only when set and is not derived from the SIrrad
		/// list.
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
		
		public bool ShouldSerializeSIrrad()
		{
		   return this.SIrrad.Any();
		}
		/// <summary>
		/// Points are written as repeated SIrrad elements directly under the plane element.
		/// </summary>
		[XmlElement(typeof(SIrrandNS.SIrrad),ElementName="SIrrad")]
		public List<SIrrandNS.SIrrad> SIrrad
		{
			get
			{
				return this._sIrrad;
			}
			set
			{
				this._sIrrad = value;
			}
		}
    }
    
    #endregion
}

namespace Dial.IESTM33.Model.IESTM.EmitterNS.SpecIrradDataNS.SIrrandNS
{
    #region SIrrad
    
    public class SIrrad
    {
		
		private decimal _x;
		private decimal _y;
		private decimal _z;
		private decimal _w;
		private decimal _value;
		
		public decimal x
		{
			get
			{
				return this._x;
			}
			set
			{
				this._x = value;
			}
		}
		
		public decimal y
		{
			get
			{
				return this._y;
			}
			set
			{
				this._y = value;
			}
		}
		
		public decimal z
		{
			get
			{
				return this._z;
			}
			set
			{
				this._z = value;
			}
		}
		
		public decimal w
		{
			get
			{
				return this._w;
			}
			set
			{
				this._w = value;
			}
		}
		
		public decimal Value
		{
			get
			{
				return this._value;
			}
			set
			{
				this._value = value;
			}
		}
    }
    
    #endregion
}
