/*
 * Holds a laboratory's certification, approval body and approval scope as strings plus a
 * MeasUncertainty child, and lets XmlSerializer skip whichever of these carries no data.
 */
using Dial.IESTM33.Model.Enums;
using Dial.IESTM33.Model.IESTM.EmitterNS.DataGenerationNS.MeasurementNS;
using System.Buffers;
using System.Xml.Serialization;

namespace Dial.IESTM33.Model.IESTM.EmitterNS.DataGenerationNS
{
    public class Laboratory
    {
        /// <summary>
        /// The child is created here because ShouldSerializeMeasUncertainty calls into it without a
        /// null check; keep the property non-null when assigning it.
        /// </summary>
        public Laboratory()
        {
            _measUncertainty = new MeasUncertainty();
        }
        private string _certification;
        private string _approvalBody;
        private string _approvalScope;
        private MeasUncertainty _measUncertainty;

        /// <summary>
        /// IsNullOrWhiteSpace treats null, empty and blank strings alike, so Certification = "  "
        /// writes nothing.
        /// </summary>
        public bool ShouldSerializeCertification() { return !string.IsNullOrWhiteSpace(Certification); }
        public string Certification
        {
            get { return _certification; }
            set { _certification = value; }
        }

        public bool ShouldSerializeApprovalBody() { return !string.IsNullOrWhiteSpace(ApprovalBody); }
        public string ApprovalBody
        {
            get { return _approvalBody; }
            set { _approvalBody = value; }
        }

        public bool ShouldSerializeApprovalScope() { return !string.IsNullOrWhiteSpace(ApprovalScope); }
        public string ApprovalScope
        {
            get { return _approvalScope; }
            set { _approvalScope = value; }
        }

        /// <summary>
        /// The child is written only if one of its two members would be, so neither a set
        /// Uncertainty nor a non-blank MeasurementType means no empty element.
        /// </summary>
        public bool ShouldSerializeMeasUncertainty() { return MeasUncertainty.ShouldSerializeUncertainty() || MeasUncertainty.ShouldSerializeMeasurementType(); }
        public MeasUncertainty MeasUncertainty
        {
            get { return _measUncertainty; }
            set { _measUncertainty = value; }
        }
    }
}
