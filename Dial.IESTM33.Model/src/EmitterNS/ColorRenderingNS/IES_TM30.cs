/*
 * Holds the optional integers Rf and Rg plus two runs of sixteen numbered values, Rfh01 to Rfh16
 * and Rcsh01 to Rcsh16. Each value is a nullable field behind a plain property, paired with a
 * ShouldSerialize method that XmlSerializer finds by naming convention and calls before writing
 * that property. A null value is therefore left out of the XML, while any set number, zero or
 * negative included, is written. No value depends on or checks another.
 */
using Dial.IESTM33.Model.Enums;
using System.Xml.Serialization;

namespace Dial.IESTM33.Model.IESTM.EmitterNS.ColorRenderingNS
{
    public class IES_TM30
    {
        /// <summary>
        /// Every backing field starts null, so a fresh instance serializes with no child elements
        /// until a value is assigned.
        /// </summary>
        private int? _rf;
        private int? _rg;
        /// <summary>
        /// The sixteen _rfh fields map one to one, by number, onto Rfh01 to Rfh16; nothing ties
        /// them to an array or loop, so another entry needs its own field, property and
        /// ShouldSerialize method.
        /// </summary>
        private int? _rfh01;
        private int? _rfh02;
        private int? _rfh03;
        private int? _rfh04;
        private int? _rfh05;
        private int? _rfh06;
        private int? _rfh07;
        private int? _rfh08;
        private int? _rfh09;
        private int? _rfh10;
        private int? _rfh11;
        private int? _rfh12;
        private int? _rfh13;
        private int? _rfh14;
        private int? _rfh15;
        private int? _rfh16;
        /// <summary>
        /// The _rcsh fields follow the same numbering as the _rfh run but are independent of it:
        /// setting Rcsh03 does not require Rfh03.
        /// </summary>
        private int? _rcsh01;
        private int? _rcsh02;
        private int? _rcsh03;
        private int? _rcsh04;
        private int? _rcsh05;
        private int? _rcsh06;
        private int? _rcsh07;
        private int? _rcsh08;
        private int? _rcsh09;
        private int? _rcsh10;
        private int? _rcsh11;
        private int? _rcsh12;
        private int? _rcsh13;
        private int? _rcsh14;
        private int? _rcsh15;
        private int? _rcsh16;

        /// <summary>
        /// XmlSerializer uses this method only because its name is ShouldSerialize followed by the
        /// exact property name; renaming Rf alone means the null check is no longer applied.
        /// </summary>
        public bool ShouldSerializeRf() { return Rf.HasValue; }
        /// <summary>
        /// With no XmlElement attribute the element is named Rf after the property; when the
        /// element is missing on reading, the property stays null.
        /// </summary>
        public int? Rf
        {
            get { return _rf; }
            set { _rf = value; }
        }

        /// <summary>
        /// Rg is checked on its own, so a document may carry Rg without Rf or the reverse.
        /// </summary>
        public bool ShouldSerializeRg() { return Rg.HasValue; }
        public int? Rg
        {
            get { return _rg; }
            set { _rg = value; }
        }

        /// <summary>
        /// Example: Rfh01 = 0 gives HasValue true, so an element holding 0 is written; Rfh01 = null
        /// gives false, so nothing is.
        /// </summary>
        public bool ShouldSerializeRfh01() { return Rfh01.HasValue; }
        /// <summary>
        /// No range check is made; any int, negative ones included, is stored and written as given.
        /// </summary>
        public int? Rfh01
        {
            get { return _rfh01; }
            set { _rfh01 = value; }
        }

        /// <summary>
        /// The test reads through the Rfh02 getter rather than _rfh02; both give the same value
        /// because the getter returns the field unchanged.
        /// </summary>
        public bool ShouldSerializeRfh02() { return Rfh02.HasValue; }
        public int? Rfh02
        {
            get { return _rfh02; }
            set { _rfh02 = value; }
        }

        public bool ShouldSerializeRfh03() { return Rfh03.HasValue; }
        public int? Rfh03
        {
            get { return _rfh03; }
            set { _rfh03 = value; }
        }

        public bool ShouldSerializeRfh04() { return Rfh04.HasValue; }
        public int? Rfh04
        {
            get { return _rfh04; }
            set { _rfh04 = value; }
        }

        public bool ShouldSerializeRfh05() { return Rfh05.HasValue; }
        public int? Rfh05
        {
            get { return _rfh05; }
            set { _rfh05 = value; }
        }

        public bool ShouldSerializeRfh06() { return Rfh06.HasValue; }
        public int? Rfh06
        {
            get { return _rfh06; }
            set { _rfh06 = value; }
        }

        public bool ShouldSerializeRfh07() { return Rfh07.HasValue; }
        public int? Rfh07
        {
            get { return _rfh07; }
            set { _rfh07 = value; }
        }

        public bool ShouldSerializeRfh08() { return Rfh08.HasValue; }
        public int? Rfh08
        {
            get { return _rfh08; }
            set { _rfh08 = value; }
        }

        public bool ShouldSerializeRfh09() { return Rfh09.HasValue; }
        public int? Rfh09
        {
            get { return _rfh09; }
            set { _rfh09 = value; }
        }

        /// <summary>
        /// The two-digit suffix is part of the name, so the elements are Rfh09 and Rfh10, never
        /// Rfh9.
        /// </summary>
        public bool ShouldSerializeRfh10() { return Rfh10.HasValue; }
        public int? Rfh10
        {
            get { return _rfh10; }
            set { _rfh10 = value; }
        }

        public bool ShouldSerializeRfh11() { return Rfh11.HasValue; }
        public int? Rfh11
        {
            get { return _rfh11; }
            set { _rfh11 = value; }
        }

        public bool ShouldSerializeRfh12() { return Rfh12.HasValue; }
        public int? Rfh12
        {
            get { return _rfh12; }
            set { _rfh12 = value; }
        }

        public bool ShouldSerializeRfh13() { return Rfh13.HasValue; }
        public int? Rfh13
        {
            get { return _rfh13; }
            set { _rfh13 = value; }
        }

        public bool ShouldSerializeRfh14() { return Rfh14.HasValue; }
        public int? Rfh14
        {
            get { return _rfh14; }
            set { _rfh14 = value; }
        }

        public bool ShouldSerializeRfh15() { return Rfh15.HasValue; }
        public int? Rfh15
        {
            get { return _rfh15; }
            set { _rfh15 = value; }
        }

        /// <summary>
        /// Rfh16 closes the Rfh run; this type has no Rfh00 or Rfh17 property, so such elements in
        /// input map to nothing here.
        /// </summary>
        public bool ShouldSerializeRfh16() { return Rfh16.HasValue; }
        public int? Rfh16
        {
            get { return _rfh16; }
            set { _rfh16 = value; }
        }

        /// <summary>
        /// Rcsh01 opens the second run of sixteen, with the same rule that null means omitted.
        /// </summary>
        public bool ShouldSerializeRcsh01() { return Rcsh01.HasValue; }
        public int? Rcsh01
        {
            get { return _rcsh01; }
            set { _rcsh01 = value; }
        }

        public bool ShouldSerializeRcsh02() { return Rcsh02.HasValue; }
        public int? Rcsh02
        {
            get { return _rcsh02; }
            set { _rcsh02 = value; }
        }

        public bool ShouldSerializeRcsh03() { return Rcsh03.HasValue; }
        public int? Rcsh03
        {
            get { return _rcsh03; }
            set { _rcsh03 = value; }
        }

        public bool ShouldSerializeRcsh04() { return Rcsh04.HasValue; }
        public int? Rcsh04
        {
            get { return _rcsh04; }
            set { _rcsh04 = value; }
        }

        public bool ShouldSerializeRcsh05() { return Rcsh05.HasValue; }
        public int? Rcsh05
        {
            get { return _rcsh05; }
            set { _rcsh05 = value; }
        }

        /// <summary>
        /// The check runs each time the object is written, so setting a value back to null drops it
        /// from the next serialization.
        /// </summary>
        public bool ShouldSerializeRcsh06() { return Rcsh06.HasValue; }
        public int? Rcsh06
        {
            get { return _rcsh06; }
            set { _rcsh06 = value; }
        }

        public bool ShouldSerializeRcsh07() { return Rcsh07.HasValue; }
        public int? Rcsh07
        {
            get { return _rcsh07; }
            set { _rcsh07 = value; }
        }

        public bool ShouldSerializeRcsh08() { return Rcsh08.HasValue; }
        public int? Rcsh08
        {
            get { return _rcsh08; }
            set { _rcsh08 = value; }
        }

        public bool ShouldSerializeRcsh09() { return Rcsh09.HasValue; }
        public int? Rcsh09
        {
            get { return _rcsh09; }
            set { _rcsh09 = value; }
        }

        /// <summary>
        /// Element names match case-sensitively on reading, so only Rcsh10 with this exact spelling
        /// fills this property.
        /// </summary>
        public bool ShouldSerializeRcsh10() { return Rcsh10.HasValue; }
        public int? Rcsh10
        {
            get { return _rcsh10; }
            set { _rcsh10 = value; }
        }

        public bool ShouldSerializeRcsh11() { return Rcsh11.HasValue; }
        public int? Rcsh11
        {
            get { return _rcsh11; }
            set { _rcsh11 = value; }
        }

        public bool ShouldSerializeRcsh12() { return Rcsh12.HasValue; }
        public int? Rcsh12
        {
            get { return _rcsh12; }
            set { _rcsh12 = value; }
        }

        public bool ShouldSerializeRcsh13() { return Rcsh13.HasValue; }
        public int? Rcsh13
        {
            get { return _rcsh13; }
            set { _rcsh13 = value; }
        }

        public bool ShouldSerializeRcsh14() { return Rcsh14.HasValue; }
        public int? Rcsh14
        {
            get { return _rcsh14; }
            set { _rcsh14 = value; }
        }

        public bool ShouldSerializeRcsh15() { return Rcsh15.HasValue; }
        public int? Rcsh15
        {
            get { return _rcsh15; }
            set { _rcsh15 = value; }
        }

        /// <summary>
        /// Rcsh16 is the last value; with all thirty-four values null, XmlSerializer writes an
        /// empty element for this object.
        /// </summary>
        public bool ShouldSerializeRcsh16() { return Rcsh16.HasValue; }
        public int? Rcsh16
        {
            get { return _rcsh16; }
            set { _rcsh16 = value; }
        }
    }
}
