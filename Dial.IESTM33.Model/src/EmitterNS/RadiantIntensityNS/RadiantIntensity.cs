/*
 * Radiant intensity counterpart of the photon model: three optional counts and a list of IntData
 * entries shaped for XmlSerializer. Its ShouldSerialize methods omit each count while it is null
 * and the list while it is empty, so the output carries only what was set. NumberHorz and
 * NumberVert are stored independently of the entries the list actually holds.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Dial.IESTM33.Model.IESTM.EmitterNS.RadiantIntensityNS
{
    #region RadiantIntensity

    public class RadiantIntensity
    {

        private int? _numberMeasured;
        private int? _numberHorz;
        private int? _numberVert;
        private List<Dial.IESTM33.Model.IESTM.Utility.IntData> _intData;

        /// <summary>
        /// ShouldSerializeIntData relies on this empty list when no entries were added.
        /// </summary>
        public RadiantIntensity()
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

        public bool ShouldSerializeIntData()
        {
            return this.IntData.Any();
        }
        /// <summary>
        /// Writes each entry as its own IntData element; if no such element is present when
        /// reading, the list stays empty.
        /// </summary>
        [XmlElement(typeof(Dial.IESTM33.Model.IESTM.Utility.IntData), ElementName = "IntData")]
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
}
