/*
 * Pairs a decimal w with a decimal Value. Neither has a serialization attribute or ShouldSerialize
 * method, so by default XmlSerializer writes both as child elements, zeros included.
 */
using System.Xml.Serialization;

namespace Dial.IESTM33.Model.IESTM.Utility
{
    public class PwrDataType
    {
        private decimal _w;

        private decimal _value;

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
