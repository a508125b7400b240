/*
 * One data point held as XML attributes h and v, an optional attribute w, and the number itself as
 * the element's text.
 */
using System.Xml.Serialization;

namespace Dial.IESTM33.Model.IESTM.Utility
{
    public class IntData
    {
        private decimal _h;

        private decimal _v;

        private decimal _w;

        private decimal _value;

        /// <summary>
        /// For h=90, v=45, w=0 and Value=12.5, the element carries h="90" v="45" with text 12.5.
        /// The element's name comes from the property that holds the IntData.
        /// </summary>
        [XmlAttribute(AttributeName = "h", DataType = "decimal")]
        public decimal h
        {
            get
            {
                return this._h;
            }
            set
            {
                this._h = value;
            }
        }

        [XmlAttribute(AttributeName = "v", DataType = "decimal")]
        public decimal v
        {
            get
            {
                return this._v;
            }
            set
            {
                this._v = value;
            }
        }

        /// <summary>
        /// w is dropped when it equals zero. Decimal comparison treats 0.00M and 0.0M as equal, so
        /// a zero written with any number of decimal places is omitted.
        /// </summary>
        public bool ShouldSerializew()
        {
            return w != 0.0M;
        }

        [XmlAttribute(AttributeName = "w", DataType = "decimal")]
        public decimal w
        {
            get
            {
                return this._w;
            }
            set
            {
                this._w = value;
            }
        }

        /// <summary>
        /// XmlText makes Value the element's text content rather than a child element.
        /// </summary>
        [XmlText]
        public decimal Value
        {
            get
            {
                return this._value;
            }
            set
            {
                this._value = value;
            }
        }
    }
}
