/*
 * Base class holding an area's length, height, length offset and height offset as decimals plus a
 * Circular flag, with each decimal hidden from XmlSerializer and written as fixed nine-decimal
 * invariant-culture text under its plain element name; it follows the same pattern as
 * EmissionC2AreaBase with Length in place of Width.
 */
using Dial.IESTM33.Model.IESTM.EmitterNS.DataGenerationNS;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Xml.Serialization;

namespace Dial.IESTM33.Model.IESTM.EmitterNS.EmissionFacesNS.AreasNS
{
    public abstract class EmissionCAreaBase
    {
        protected EmissionCAreaBase() { }
        private decimal _length;
        private decimal _height;
        private decimal _lengthOffset;
        private decimal _heightOffset;
        private bool _circular;

        /// <summary>
        /// Length and LengthString share _length, so setting either changes what the other returns.
        /// </summary>
        [XmlIgnore]
        public decimal Length
        {
            get { return _length; }
            set { _length = value; }
        }
        [XmlElement(ElementName = "Length")]
        public string LengthString
        {
            get { return _length.ToString("F9", CultureInfo.InvariantCulture); }
            set { _length = Convert.ToDecimal(value, CultureInfo.InvariantCulture); }
        }

        [XmlIgnore]
        public decimal Height
        {
            get { return _height; }
            set { _height = value; }
        }
        /// <summary>
        /// WidthString reads and writes _height and is written as the Height element; this type has
        /// no width field.
        /// </summary>
        [XmlElement(ElementName = "Height")]
        public string WidthString
        {
            // Example: Height = 0.25m is written as "0.250000000".
            get { return _height.ToString("F9", CultureInfo.InvariantCulture); }
            set { _height = Convert.ToDecimal(value, CultureInfo.InvariantCulture); }
        }

        [XmlIgnore]
        public decimal LengthOffset
        {
            get { return _lengthOffset; }
            set { _lengthOffset = value; }
        }
        [XmlElement(ElementName = "LengthOffset")]
        public string LengthOffsetString
        {
            get { return _lengthOffset.ToString("F9", CultureInfo.InvariantCulture); }
            // An empty or malformed string throws a FormatException here, leaving _lengthOffset
            // unchanged.
            set { _lengthOffset = Convert.ToDecimal(value, CultureInfo.InvariantCulture); }
        }

        [XmlIgnore]
        public decimal HeightOffset
        {
            get { return _heightOffset; }
            set { _heightOffset = value; }
        }
        [XmlElement(ElementName = "HeightOffset")]
        public string HeightOffsetString
        {
            get { return _heightOffset.ToString("F9", CultureInfo.InvariantCulture); }
            // Negative offsets are accepted and written with a leading minus, so -0.5m becomes
            // "-0.500000000".
            set { _heightOffset = Convert.ToDecimal(value, CultureInfo.InvariantCulture); }
        }

        public bool Circular
        {
            get { return _circular; }
            set { _circular = value; }
        }
    }
}
