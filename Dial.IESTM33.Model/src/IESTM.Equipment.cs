/*
 * Container for three measuring instruments, a gonioradiometer, an integrating sphere and a
 * spectroradiometer, all created in the constructor. Each ShouldSerialize method looks inside one
 * instrument and reports whether it holds any data. IESTM33.ShouldSerializeEquipment combines the
 * three results, so the whole Equipment element vanishes when all three are empty.
 */
using Dial.IESTM33.Model.Enums;
using Dial.IESTM33.Model.IESTM.EquipmentNS;
using System;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Dial.IESTM33.Model.IESTM
{
    public class Equipment
    {
        private Gonioradiometer _gonioradiometer;
        private IntegratingSphere _integratingSphere;
        private Spectroradiometer _spectroradiometer;

        public Equipment()
        {
            _spectroradiometer = new Spectroradiometer();
            _integratingSphere = new IntegratingSphere();
            _gonioradiometer = new Gonioradiometer();
        }

        public bool ShouldSerializeGonioradiometer()
        {
            // Repeats the two tests from Gonioradiometer's own ShouldSerializeType and
            // ShouldSerializeMeasurementEquipment, so a gonioradiometer with Type None and blank
            // equipment text is left out.
            return (Gonioradiometer.Type != GonioradiometerType.None) || (!string.IsNullOrWhiteSpace(Gonioradiometer.MeasurementEquipment));
        }

        public Gonioradiometer Gonioradiometer
        {
            get
            {
                return this._gonioradiometer;
            }
            set
            {
                this._gonioradiometer = value;
            }
        }

        public bool ShouldSerializeIntegratingSphere()
        {
            return !string.IsNullOrWhiteSpace(IntegratingSphere.MeasurementEquipment);
        }

        public IntegratingSphere IntegratingSphere
        {
            get
            {
                return this._integratingSphere;
            }
            set
            {
                this._integratingSphere = value;
            }
        }

        public bool ShouldSerializeSpectroradiometer()
        {
            // Any one of four fields is enough: equipment text or bandwidth method with
            // non-whitespace text, or either bandwidth value not null.
            return !string.IsNullOrWhiteSpace(Spectroradiometer.MeasurementEquipment) || Spectroradiometer.BandwidthCorrected != null || Spectroradiometer.BandwidthFWHM != null || !string.IsNullOrWhiteSpace(Spectroradiometer.BandwidthMethod);
        }

        public Spectroradiometer Spectroradiometer
        {
            get
            {
                return this._spectroradiometer;
            }
            set
            {
                this._spectroradiometer = value;
            }
        }
    }
}
