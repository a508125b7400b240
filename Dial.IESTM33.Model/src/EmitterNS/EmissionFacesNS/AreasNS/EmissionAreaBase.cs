/*
 * Holds the size and offset of one emission area for XML serialization, plus a Circular flag. Each
 * dimension is stored once as a decimal field and exposed twice. The decimal property is skipped
 * by the serializer. The string property is read and written under the plain element name, so the
 * XML number format is fixed by this code and not by the current culture.
 */
using System;
using System.Globalization;
using System.Xml.Serialization;

namespace Dial.IESTM33.Model.IESTM.EmitterNS.EmissionFacesNS.AreasNS
{
    public abstract class EmissionAreaBase
    {
        private decimal _length;
        private decimal _width;
        private decimal _lengthOffset;
        private decimal _widthOffset;
        private bool _circular = false;

        [XmlIgnore]
        public decimal Length
        {
            get { return _length; }
            set { _length = value; }
        }

        /// <summary>
        /// Writes exactly nine decimal places with a period separator, so 1.5 becomes "1.500000000"
        /// and 0.1234567894 becomes "0.123456789". Reading parses with the invariant culture: a
        /// null string reads as zero, and text that is not a number throws.
        /// </summary>
        [XmlElement(ElementName = "Length")]
        public string LengthString
        {
            get { return _length.ToString("F9", CultureInfo.InvariantCulture); }
            set { _length = Convert.ToDecimal(value, CultureInfo.InvariantCulture);}
        }

        [XmlIgnore]
        public decimal Width
        {
            get { return _width; }
            set { _width = value; }
        }

        [XmlElement(ElementName = "Width")]
        public string WidthString
        {
            get { return _width.ToString("F9", CultureInfo.InvariantCulture); }
            set { _width = Convert.ToDecimal(value, CultureInfo.InvariantCulture); }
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
            set { _lengthOffset = Convert.ToDecimal(value, CultureInfo.InvariantCulture); }
        }

        [XmlIgnore]
        public decimal WidthOffset
        {
            get { return _widthOffset; }
            set { _widthOffset = value; }
        }

        [XmlElement(ElementName = "WidthOffset")]
        public string WidthOffsetString
        {
            get { return _widthOffset.ToString("F9", CultureInfo.InvariantCulture); }
            set { _widthOffset = Convert.ToDecimal(value, CultureInfo.InvariantCulture); }
        }


        /// <summary>
        /// Has no serialization attributes, so it is written as a Circular element in the
        /// serializer's default boolean form and is false until set.
        /// </summary>
        public bool Circular
        {
            get { return _circular; }
            set { _circular = value; }
        }

    }
}
