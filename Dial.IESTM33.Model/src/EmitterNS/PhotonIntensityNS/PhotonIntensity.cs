/*
 * Holds photon intensity data for XML as three optional counts and a list of IntData entries. Each
 * count has a ShouldSerialize check, so a null count is left out of the output instead of being
 * written as an empty or zero element. The IntData list is skipped when it has no entries.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Dial.IESTM33.Model.IESTM.EmitterNS.PhotonIntensityNS
{
    #region PhotonIntensity

    public class PhotonIntensity
    {

        private int? _numberMeasured;
        private int? _numberHorz;
        private int? _numberVert;
        private List<Dial.IESTM33.Model.IESTM.Utility.IntData> _intData;

        /// <summary>
        /// Creating the list here lets ShouldSerializeIntData call Any() on a new object; the list
        /// must stay non-null whenever the object is serialized.
        /// </summary>
        public PhotonIntensity()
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
        /// Entries are written as repeated IntData elements with no wrapper; on reading, each one
        /// is added to this list.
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
