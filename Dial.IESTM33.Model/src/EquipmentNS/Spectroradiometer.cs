/*
 * Holds four optional spectroradiometer settings, each with a matching ShouldSerialize method that
 * the XML serializer consults, so a value that is unset, or blank in the case of the strings,
 * produces no element at all.
 */
namespace Dial.IESTM33.Model.IESTM.EquipmentNS
{
    /// <summary>
    /// Each field is optional; the parent Equipment decides whether the whole element appears.
    /// </summary>
    public class Spectroradiometer
    {
        private string _measurementEquipment;
        private decimal? _bandwidthFWHM;
        private bool? _bandwidthCorrected;
        private string _bandwidthMethod;

        /// <summary>
        /// IsNullOrWhiteSpace means an empty string or one made only of spaces counts as unset, so
        /// "  " is dropped rather than written as a blank element.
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

        /// <summary>
        /// Only null suppresses the element, so a bandwidth of 0 is still written as 0.
        /// </summary>
        public bool ShouldSerializeBandwidthFWHM()
        {
            return BandwidthFWHM != null;
        }

        public decimal? BandwidthFWHM
        {
            get
            {
                return this._bandwidthFWHM;
            }
            set
            {
                this._bandwidthFWHM = value;
            }
        }

        /// <summary>
        /// False is a real value here and is written; only null leaves the element out, giving
        /// three states: true, false or absent.
        /// </summary>
        public bool ShouldSerializeBandwidthCorrected()
        {
            return BandwidthCorrected != null;
        }

        public bool? BandwidthCorrected
        {
            get
            {
                return this._bandwidthCorrected;
            }
            set
            {
                this._bandwidthCorrected = value;
            }
        }

        /// <summary>
        /// The setter keeps blank strings as given; the blank test applies only when the object is
        /// written out.
        /// </summary>
        public bool ShouldSerializeBandwidthMethod()
        {
            return !string.IsNullOrWhiteSpace(this.BandwidthMethod);
        }

        public string BandwidthMethod
        {
            get
            {
                return this._bandwidthMethod;
            }
            set
            {
                this._bandwidthMethod = value;
            }
        }
    }
}
