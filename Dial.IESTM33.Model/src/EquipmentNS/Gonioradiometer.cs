/*
 * Describes a gonioradiometer by its type and a measurement equipment text, and lets XmlSerializer
 * skip either one when it is unset.
 */
using Dial.IESTM33.Model.Enums;
using System.Xml.Serialization;

namespace Dial.IESTM33.Model.IESTM.EquipmentNS
{
    public class Gonioradiometer
    {
        private GonioradiometerType _type;
        private string _measurementEquipment;

        public Gonioradiometer()
        {
            // None marks the type as not given; because it is the starting value, a fresh object
            // writes no Type element.
            this.Type = GonioradiometerType.None;
        }

        public bool ShouldSerializeType()
        {
            return !(this.Type == GonioradiometerType.None);
        }

        public GonioradiometerType Type
        {
            get
            {
                return this._type;
            }
            set
            {
                this._type = value;
            }
        }

        /// <summary>
        /// Null, empty and whitespace-only text all count as absent, so a value of "  " is not
        /// written.
        /// </summary>
        public bool ShouldSerializeMeasurementEquipment()
        {
            return !string.IsNullOrWhiteSpace(this.MeasurementEquipment);
        }

        public string MeasurementEquipment
        {
            get
            {
                return this._measurementEquipment;
            }
            set
            {
                this._measurementEquipment = value;
            }
        }
    }
}
