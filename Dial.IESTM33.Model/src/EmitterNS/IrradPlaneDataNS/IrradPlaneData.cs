/*
 * Irradiance counterpart of the illuminance plane model. IrradPlaneData holds an optional plane
 * normal, an optional measured count and a list of Irrad points, each with decimal x, y, z and
 * Value. XmlSerializer consults its ShouldSerialize methods, so the normal, the count and the
 * point list are each left out when empty.
 */
using Dial.IESTM33.Model.IESTM.Utility;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Dial.IESTM33.Model.IESTM.EmitterNS.IrradPlaneDataNS
{
    #region IrradPlaneData
    
    public class IrradPlaneData
    {
		
		private PlaneNormalType _planeNormal;
		private int? _numberMeasured;
		private List<IrradNS.Irrad> _irrad;
		
		public IrradPlaneData()
		{
            _irrad = new List<IrradNS.Irrad>();
            _planeNormal = new PlaneNormalType();
        }
		
		public bool ShouldSerializePlaneNormal()
		{
		   // True when the normal has its value or any of its x, y, z parts to write; the normal
		   // created in the constructor lets this run on a fresh object.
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
		
		public bool ShouldSerializeIrrad()
		{
		   return this.Irrad.Any();
		}
		/// <summary>
		/// Points are written as repeated Irrad elements with no enclosing list element.
		/// </summary>
		[XmlElement(typeof(IrradNS.Irrad),ElementName="Irrad")]
		public List<IrradNS.Irrad> Irrad
		{
			get
			{
				return this._irrad;
			}
			set
			{
				this._irrad = value;
			}
		}
    }
    
    #endregion
}

namespace Dial.IESTM33.Model.IESTM.EmitterNS.IrradPlaneDataNS.IrradNS
{
    #region Irrad
    
    /// <summary>
    /// Each point always writes all four decimals.
    /// </summary>
    public class Irrad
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
