/*
 * Holds a name and a decimal value, each a plain property over its own private field.
 */
using Dial.IESTM33.Model.Enums;
using System.Buffers.Text;
using System.Xml.Serialization;

namespace Dial.IESTM33.Model.IESTM.EmitterNS.ChannelsNS
{
    public class ChannelMult
    {
        private string _name;
        private decimal _value;
        /// <summary>
        /// No attribute renames this property, so XmlSerializer would use the lowercase element
        /// name name, unlike Value.
        /// </summary>
        public string name
        {
            get { return _name; }
            set { _name = value; }
        }

        public decimal Value
        {
            get { return _value; }
            set { _value = value; }
        }
    }
}
