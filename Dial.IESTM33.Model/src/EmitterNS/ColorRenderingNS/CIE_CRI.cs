/*
 * Holds two optional integers, Ra and R9; each ShouldSerialize method lets XmlSerializer skip a
 * null value, so an unset score leaves no element in the XML.
 */
using Dial.IESTM33.Model.Enums;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;

namespace Dial.IESTM33.Model.IESTM.EmitterNS.ColorRenderingNS
{
    public class CIE_CRI
    {
        private int? _ra;
        private int? _r9;
        public bool ShouldSerializeRa() { return Ra.HasValue; }
        public int? Ra
        {
            get { return _ra; }
            set { _ra = value; }
        }

        public bool ShouldSerializeR9() { return R9.HasValue; }
        public int? R9
        {
            get { return _r9; }
            set { _r9 = value; }
        }
    }
}
