/*
 * A named, identified block of free-form XML that the model carries without interpreting it.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Dial.IESTM33.Model.IESTM
{
    public class CustomData
    {
        private string _name;
        private string _uniqueIdentifier;
        private List<XmlElement> _any;

        public CustomData()
        {
            _any = new List<XmlElement> { };
        }

        /// <summary>
        /// Name and UniqueIdentifier have no ShouldSerialize method; XmlSerializer leaves a null
        /// string out and writes any other value, empty text included.
        /// </summary>
        public string Name
        {
            get
            {
                return this._name;
            }
            set
            {
                this._name = value;
            }
        }

        public string UniqueIdentifier
        {
            get
            {
                return this._uniqueIdentifier;
            }
            set
            {
                this._uniqueIdentifier = value;
            }
        }

        /// <summary>
        /// On reading, child elements that match no other member are collected here in document
        /// order. On writing, they are emitted back after Name and UniqueIdentifier.
        /// </summary>
        [XmlAnyElement]
        public List<XmlElement> Any
        {
            get
            {
                return this._any;
            }
            set
            {
                this._any = value;
            }
        }
    }
}
