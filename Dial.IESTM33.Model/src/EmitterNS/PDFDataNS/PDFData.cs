/*
 * Plane model for PFD points. PfdIpfdPlaneData bundles an optional plane normal, an optional
 * measured count and a list of PFD points, each a decimal x, y, z with a Value. XmlSerializer
 * calls its ShouldSerialize methods before writing, so an unset normal, a null count or an empty
 * point list is left out.
 */
using Dial.IESTM33.Model.IESTM.Utility;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Dial.IESTM33.Model.IESTM.EmitterNS.PDFDataNS
{
    #region PfdIpfdPlaneData
    
    public class PfdIpfdPlaneData
    {
		
		private PlaneNormalType _planeNormal;
		private int? _numberMeasured;
		private List<PFDNS.PFD> _pFD;
		
		public PfdIpfdPlaneData()
		{
            _pFD = new List<PFDNS.PFD>();
            _planeNormal = new PlaneNormalType();
        }
		
		public bool ShouldSerializePlaneNormal()
		{
		   // Evaluates the normal's own checks left to right and stops at the first true one; any
		   // normal assigned through the setter must be non-null for this to run.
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
		
		public bool ShouldSerializePFD()
		{
		   return this.PFD.Any();
		}
		/// <summary>
		/// Each point becomes a PFD element directly under the plane element.
		/// </summary>
		[XmlElement(typeof(PFDNS.PFD),ElementName="PFD")]
		public List<PFDNS.PFD> PFD
		{
			get
			{
				return this._pFD;
			}
			set
			{
				this._pFD = value;
			}
		}
    }
    
    #endregion
}

namespace Dial.IESTM33.Model.IESTM.EmitterNS.PDFDataNS.PFDNS
{
    #region PFD
    
    public class PFD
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
