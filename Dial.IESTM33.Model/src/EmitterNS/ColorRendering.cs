/*
 * Groups two colour-rendering result blocks, CIE_CRI and IES_TM30, and decides whether each
 * appears in the XML by asking that block's own ShouldSerialize methods. Both blocks are created
 * in the constructor, so those queries run on real objects even when nothing has been set.
 */
using Dial.IESTM33.Model.IESTM.EmitterNS.ColorRenderingNS;
using System.Xml.Serialization;

namespace Dial.IESTM33.Model.IESTM.EmitterNS
{
    public class ColorRendering
    {
        private CIE_CRI _cIE_CRI;
        private IES_TM30 _iES_TM30;

        public ColorRendering()
        {
            _iES_TM30 = new IES_TM30();
            _cIE_CRI = new CIE_CRI();
        }

        /// <summary>
        /// True if either R9 or Ra would be written, so a block with no values at all is left out.
        /// </summary>
        public bool ShouldSerializeCIE_CRI()
        {
            return CIE_CRI.ShouldSerializeR9() || CIE_CRI.ShouldSerializeRa();
        }

        public CIE_CRI CIE_CRI
        {
            get
            {
                return this._cIE_CRI;
            }
            set
            {
                this._cIE_CRI = value;
            }
        }

        /// <summary>
        /// Checks all 34 values of the block, Rcsh01 to Rcsh16, Rfh01 to Rfh16, Rf and Rg, and one
        /// set value is enough to write the element. A value added to IES_TM30 must also be checked
        /// here, or a block holding only that value is dropped.
        /// </summary>
        public bool ShouldSerializeIES_TM30()
        {
            return IES_TM30.ShouldSerializeRcsh01() || IES_TM30.ShouldSerializeRcsh02() || IES_TM30.ShouldSerializeRcsh03() || IES_TM30.ShouldSerializeRcsh04() || IES_TM30.ShouldSerializeRcsh05() || IES_TM30.ShouldSerializeRcsh06() || IES_TM30.ShouldSerializeRcsh07() || IES_TM30.ShouldSerializeRcsh08() || IES_TM30.ShouldSerializeRcsh09() || IES_TM30.ShouldSerializeRcsh10() || IES_TM30.ShouldSerializeRcsh11() || IES_TM30.ShouldSerializeRcsh12() || IES_TM30.ShouldSerializeRcsh13() || IES_TM30.ShouldSerializeRcsh14() || IES_TM30.ShouldSerializeRcsh15() || IES_TM30.ShouldSerializeRcsh16() || IES_TM30.ShouldSerializeRfh01() || IES_TM30.ShouldSerializeRfh02() || IES_TM30.ShouldSerializeRfh03() || IES_TM30.ShouldSerializeRfh04() || IES_TM30.ShouldSerializeRfh05() || IES_TM30.ShouldSerializeRfh06() || IES_TM30.ShouldSerializeRfh07() || IES_TM30.ShouldSerializeRfh08() || IES_TM30.ShouldSerializeRfh09() || IES_TM30.ShouldSerializeRfh10() || IES_TM30.ShouldSerializeRfh11() || IES_TM30.ShouldSerializeRfh12() || IES_TM30.ShouldSerializeRfh13() || IES_TM30.ShouldSerializeRfh14() || IES_TM30.ShouldSerializeRfh15() || IES_TM30.ShouldSerializeRfh16() || IES_TM30.ShouldSerializeRf() || IES_TM30.ShouldSerializeRg();
        }

        public IES_TM30 IES_TM30
        {
            get
            {
                return this._iES_TM30;
            }
            set
            {
                this._iES_TM30 = value;
            }
        }
    }
}
