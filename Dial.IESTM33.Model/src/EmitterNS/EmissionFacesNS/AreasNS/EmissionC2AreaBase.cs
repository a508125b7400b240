/*
 * Base class holding an area's width, height, width offset and height offset as decimals, plus a
 * Circular flag. Each decimal is hidden from XmlSerializer and carried instead by a string twin
 * sharing its field, so code works in decimals while the XML holds fixed nine-decimal text under
 * the plain name, such as Width.
 */
using Dial.IESTM33.Model.Enums;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Xml.Serialization;

namespace Dial.IESTM33.Model.IESTM.EmitterNS.EmissionFacesNS.AreasNS
{
    public abstract class EmissionC2AreaBase
    {
        protected EmissionC2AreaBase() { }
        private decimal _width;
        private decimal _height;
        private decimal _widthOffset;
        private decimal _heightOffset;
        private bool _circular;

        /// <summary>
        /// XmlIgnore keeps this decimal out of the XML; WidthString is what gets written, and both
        /// read and write _width.
        /// </summary>
        [XmlIgnore]
        public decimal Width
        {
            get { return _width; }
            set { _width = value; }
        }
        [XmlElement(ElementName = "Width")]
        public string WidthString
        {
            // F9 with the invariant culture always gives nine decimals and a period separator:
            // 1.5m becomes "1.500000000", and 0.1234567891234m becomes "0.123456789", so extra
            // digits do not survive a round trip.
            get { return _width.ToString("F9", CultureInfo.InvariantCulture); }
            // A null string gives 0.
            set { _width = Convert.ToDecimal(value, CultureInfo.InvariantCulture); }
        }

        [XmlIgnore]
        public decimal Height
        {
            get { return _height; }
            set { _height = value; }
        }
        [XmlElement(ElementName = "Height")]
        public string HeightString
        {
            get { return _height.ToString("F9", CultureInfo.InvariantCulture); }
            // Parsing uses the invariant culture, so "2.5" reads as 2.5 on any machine; text that
            // is not a number throws during deserialization.
            set { _height = Convert.ToDecimal(value, CultureInfo.InvariantCulture); }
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
            set { _heightOffset = Convert.ToDecimal(value, CultureInfo.InvariantCulture); }
        }

        /// <summary>
        /// Circular has no string twin, so XmlSerializer writes it in its own boolean form.
        /// </summary>
        public bool Circular
        {
            get { return _circular; }
            set { _circular = value; }
        }
    }
}
