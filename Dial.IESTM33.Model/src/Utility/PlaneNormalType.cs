/*
 * Holds four optional decimals, x, y, z and Value, each serialized only when it holds a value.
 */
using System.Xml.Serialization;

namespace Dial.IESTM33.Model.IESTM.Utility
{
    public class PlaneNormalType
    {
        /// <summary>
        /// None of these carries an XmlAttribute, so by default each is written as a child element
        /// rather than as an attribute as in IntData.
        /// </summary>
        private decimal? _x;
        private decimal? _y;
        private decimal? _z;
        private decimal? _value;

        /// <summary>
        /// XmlSerializer pairs each ShouldSerialize method with the property of exactly matching
        /// name, including lower-case x, y and z. Renaming one without the other stops the null
        /// value from being omitted.
        /// </summary>
        public bool ShouldSerializex()
        {
            return x != null;
        }

        public decimal? x
        {
            get
            {
                return this._x;
            }
            set
            {
                this._x = value;
            }
        }

        public bool ShouldSerializey()
        {
            return y != null;
        }

        public decimal? y
        {
            get
            {
                return this._y;
            }
            set
            {
                this._y = value;
            }
        }

        public bool ShouldSerializez()
        {
            return z != null;
        }

        public decimal? z
        {
            get
            {
                return this._z;
            }
            set
            {
                this._z = value;
            }
        }

        public bool ShouldSerializeValue()
        {
            return Value != null;
        }

        public decimal? Value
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
