/*
 * Holds an optional measurement type and decimal uncertainty; each is written to XML only when
 * set, with a blank type treated as unset.
 */
using Dial.IESTM33.Model.Enums;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;

namespace Dial.IESTM33.Model.IESTM.EmitterNS.DataGenerationNS.MeasurementNS
{
    public class MeasUncertainty
    {
        private string? _measurementType;
        private decimal? _uncertainty;

        public bool ShouldSerializeMeasurementType() { return !String.IsNullOrWhiteSpace(MeasurementType); }
        public string? MeasurementType
        {
            get { return _measurementType; }
            set { _measurementType = value; }
        }

        /// <summary>
        /// Zero counts as set: Uncertainty = 0 has a value and is written, unlike null.
        /// </summary>
        public bool ShouldSerializeUncertainty() { return Uncertainty.HasValue; }
        public decimal? Uncertainty
        {
            get { return _uncertainty; }
            set { _uncertainty = value; }
        }

        public MeasUncertainty() { }
    }
}
