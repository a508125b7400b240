/*
 * Holds the measurement equipment text of an integrating sphere.
 */
namespace Dial.IESTM33.Model.IESTM.EquipmentNS
{
    public class IntegratingSphere
    {
        private string _measurementEquipment;

        /// <summary>
        /// True only when MeasurementEquipment has non-whitespace text;
        /// Equipment.ShouldSerializeIntegratingSphere applies the same test.
        /// </summary>
        public bool ShouldSerializeIntegratingSphere()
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
