/*
 * Models a plane of illuminance points for XML. IllumPlaneData carries an optional plane normal,
 * an optional measured count and a list of Illum points, each a decimal x, y, z position with a
 * Value. Its ShouldSerialize methods drop the normal when none of its parts would be written, the
 * count when it is null and the list when it is empty.
 */
using Dial.IESTM33.Model.IESTM.Utility;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Dial.IESTM33.Model.IESTM.EmitterNS.IllumPlaneDataNS
{
    #region IllumPlaneData
    
    public class IllumPlaneData
    {
		
		private PlaneNormalType _planeNormal;
		private int? _numberMeasured;
		private List<IllumNS.Illum> _illum;
		
		public IllumPlaneData()
		{
            _illum = new List<IllumNS.Illum>();
            _planeNormal = new PlaneNormalType();
        }
		
		public bool ShouldSerializePlaneNormal()
		{
		   // The || chain stops at the first part that reports data; the PlaneNormalType created
		   // in the constructor keeps this from throwing on a new object.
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
		
		public bool ShouldSerializeIllum()
		{
		   return this.Illum.Any();
		}
		[XmlElement(typeof(IllumNS.Illum),ElementName="Illum")]
		public List<IllumNS.Illum> Illum
		{
			get
			{
				return this._illum;
			}
			set
			{
				this._illum = value;
			}
		}
    }
    
    #endregion
}

namespace Dial.IESTM33.Model.IESTM.EmitterNS.IllumPlaneDataNS.IllumNS
{
    #region Illum
    
    /// <summary>
    /// Has no ShouldSerialize methods, so all four decimals are always written, zeros included.
    /// </summary>
    public class Illum
    {
		
		private decimal _x;
		private decimal _y;
		private decimal _z;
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
