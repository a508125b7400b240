/*
 * Root object of an XML document model that XmlSerializer writes and reads: a version string, a
 * header, a luminaire description, measuring equipment, a list of emitters and a list of custom
 * data blocks. The constructor fills every field with an empty object or list, so the
 * ShouldSerialize methods can inspect children without null checks. Elements are written in
 * declaration order. Equipment and CustomData are skipped when they hold nothing, while Header and
 * Luminaire are always written.
 */
using Dial.IESTM33.Model.IESTM;
using Dial.IESTM33.Model.IESTM.EmitterNS;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Dial.IESTM33.Model
{
    public class IESTM33
    {
        private string _version;
        private IESTM.Header _header;
        private IESTM.Luminaire _luminaire;
        private IESTM.Equipment _equipment;
        private List<IESTM.Emitter> _emitter;
        private List<IESTM.CustomData> _customData;

        public IESTM33()
        {
            _customData = new List<IESTM.CustomData>();
            _emitter = new List<IESTM.Emitter>();
            _equipment = new IESTM.Equipment();
            _luminaire = new IESTM.Luminaire();
            _header = new IESTM.Header();
            // Default version written into new documents; reading a document that states a version
            // replaces it.
            _version = "1.1";
        }

        public string Version
        {
            get
            {
                return this._version;
            }
            set
            {
                this._version = value;
            }
        }

        public IESTM.Header Header
        {
            get
            {
                return this._header;
            }
            set
            {
                this._header = value;
            }
        }

        public IESTM.Luminaire Luminaire
        {
            get
            {
                return this._luminaire;
            }
            set
            {
                this._luminaire = value;
            }
        }

        /// <summary>
        /// XmlSerializer finds this method by name and emits the Equipment element only if at least
        /// one of its three instruments would emit something.
        /// </summary>
        public bool ShouldSerializeEquipment()
        {
            return this.Equipment.ShouldSerializeGonioradiometer() || this.Equipment.ShouldSerializeIntegratingSphere() || this.Equipment.ShouldSerializeSpectroradiometer();
        }

        public IESTM.Equipment Equipment
        {
            get
            {
                return this._equipment;
            }
            set
            {
                this._equipment = value;
            }
        }

        /// <summary>
        /// Flattened list: each emitter becomes a sibling Emitter element directly under the root
        /// with no wrapper, and an empty list writes nothing.
        /// </summary>
        [XmlElement(typeof(IESTM.Emitter), ElementName = "Emitter")]
        public List<IESTM.Emitter> Emitter
        {
            get
            {
                return this._emitter;
            }
            set
            {
                this._emitter = value;
            }
        }

        public bool ShouldSerializeCustomData()
        {
            return this.CustomData.Any();
        }

        [XmlElement(typeof(IESTM.CustomData), ElementName = "CustomData")]
        public List<IESTM.CustomData> CustomData
        {
            get
            {
                return this._customData;
            }
            set
            {
                this._customData = value;
            }
        }

        /// <summary>
        /// Kept only in memory; it is neither written to nor read from the XML.
        /// </summary>
        [XmlIgnore]
        public string FileName { get; set; }
    }
}
